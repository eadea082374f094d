/*
 * A small in-memory table of named columns, where each row maps column names to values and is
 * filled by AddRow.
 */
using System.Collections.Generic;
using System;


public class DataRow : Dictionary<string,object> {

	/// <summary>
	/// A missing column reads as null instead of throwing, and setting a missing column adds it.
	/// </summary>
	new public object this [string column] {
		get {
			if (ContainsKey(column)) return base[column]; else return null;
		}
		set {
			if (ContainsKey(column)) base[column] = value; else Add (column, value);
		}
	}

}

public class DataTable {

    public DataTable()
    {
        Columns = new List<string>();
        Rows = new List<DataRow>();
    }
	
	public List<string> Columns { get; set; }

	public List<DataRow> Rows { get; set; }

	public DataRow this[int row] {
		get {
			return Rows[row];
		}
	}

	public void AddRow(object[] values) {
		// Values map to Columns by position, so their order must match.
		if (values.Length != Columns.Count) {
			throw new IndexOutOfRangeException("The number of values in the row must match the number of column");
		}

		var row = new DataRow();
		for (int i = 0; i < values.Length; i++) {
			row[Columns[i]] = values[i];
		}

		Rows.Add(row);
	}

}
