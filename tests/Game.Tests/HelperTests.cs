using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

public class HelperTests
{
    private static SqliteDatabase NewDatabase()
    {
        TestStart.FreshData("helpertests-");
        return new SqliteDatabase("helper.db", false);
    }

    [Fact]
    public void SqlStringsAndBooleansRoundTripThroughSqlite()
    {
        SqliteDatabase db = NewDatabase();
        db.ExecuteNonQuery("CREATE TABLE t (name TEXT, flag BOOLEAN)");
        db.ExecuteNonQuery("INSERT INTO t VALUES (" + SQLStringUtil.MakeSQLString("Garvalin's 'best' deck") + ", " + SQLStringUtil.MakeSQLBool(true) + ")");
        db.ExecuteNonQuery("INSERT INTO t VALUES (" + SQLStringUtil.MakeSQLString(null) + ", " + SQLStringUtil.MakeSQLBool(false) + ")");
        db.ExecuteNonQuery("INSERT INTO t (name) VALUES ('nulls')");

        DataTable table = db.ExecuteQuery("SELECT * FROM t");
        Assert.Equal("Garvalin's 'best' deck", SQLStringUtil.GetSQLString(table[0]["name"]));
        Assert.True(SQLStringUtil.GetSQLBool(table[0]["flag"]));
        Assert.Equal(string.Empty, SQLStringUtil.GetSQLString(table[1]["name"]));
        Assert.False(SQLStringUtil.GetSQLBool(table[1]["flag"]));
        Assert.Equal(string.Empty, SQLStringUtil.GetSQLString(table[2]["flag"]));
        Assert.False(SQLStringUtil.GetSQLBool(table[2]["flag"]));

        // A column added the way DeckManager adds isAdult reads FALSE for rows already there.
        db.ExecuteNonQuery("ALTER TABLE t ADD COLUMN isAdult BOOLEAN NOT NULL DEFAULT FALSE");
        db.ExecuteNonQuery("UPDATE t SET isAdult=" + SQLStringUtil.MakeSQLBool(true) + " WHERE name='nulls'");
        table = db.ExecuteQuery("SELECT isAdult FROM t");
        Assert.False(SQLStringUtil.GetSQLBool(table[0]["isAdult"]));
        Assert.True(SQLStringUtil.GetSQLBool(table[2]["isAdult"]));
        Assert.True(SQLStringUtil.GetSQLBool("TRUE"));
        Assert.False(SQLStringUtil.GetSQLBool("no"));
        db.ForceClose();
    }

    [Fact]
    public void SqlDatesCompareInTimeOrderAndReadBack()
    {
        SqliteDatabase db = NewDatabase();
        DateTime september = new DateTime(2024, 9, 30, 23, 5, 59);
        DateTime october = new DateTime(2024, 10, 1, 8, 0, 0);
        Assert.Equal("'2024-09-30 23:05'", SQLStringUtil.GetSQLDateTimeString(september));

        db.ExecuteNonQuery("CREATE TABLE events (startDate TEXT)");
        db.ExecuteNonQuery("INSERT INTO events VALUES (" + SQLStringUtil.GetSQLDateTimeString(october) + ")");
        Assert.Single(db.ExecuteQuery("SELECT * FROM events WHERE startDate >= " + SQLStringUtil.GetSQLDateTimeString(september)).Rows);
        Assert.Empty(db.ExecuteQuery("SELECT * FROM events WHERE startDate > " + SQLStringUtil.GetSQLDateTimeString(october.AddMinutes(1))).Rows);

        // Read back as DeckSpotlightManager.ParseDate reads it: to the minute.
        string stored = db.ExecuteQuery("SELECT startDate FROM events")[0]["startDate"].ToString();
        Assert.Equal(october, DateTime.ParseExact(stored, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        db.ForceClose();
    }

    [Fact]
    public void ServerTimestampsAndCountdowns()
    {
        DateTime utc = new DateTime(2016, 3, 1, 17, 40, 0, DateTimeKind.Utc);
        Assert.Equal(utc.ToLocalTime(), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ("2016-03-01T17:40Z"));
        Assert.Equal(utc.ToLocalTime(), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ("2016-03-01T09:40-08:00"));
        Assert.Equal(new DateTime(2016, 3, 1, 17, 40, 0), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ("2016-03-01T17:40"));
        Assert.Equal(new DateTime(2016, 3, 1), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ("2016-03-01"));
        Assert.Equal(new DateTime(0), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ(string.Empty));
        Assert.Equal(new DateTime(0), TimeFormatter.ConvertTimeStampyyyyMMddTHHmmZ("next tuesday"));

        Assert.Equal(utc.AddSeconds(12.506).ToLocalTime(), TimeFormatter.ConvertJavaTimestamp("2016-03-01T17:40:12.506Z"));
        Assert.Equal(utc.AddSeconds(12).ToLocalTime(), TimeFormatter.ConvertJavaTimestamp("2016-03-01T17:40:12Z"));
        Assert.Equal(new DateTime(0), TimeFormatter.ConvertJavaTimestamp(null));

        Assert.Equal("26:05:09", TimeFormatter.GetFormattedTimeSpan(new TimeSpan(1, 2, 5, 9, 900)));
        Assert.Equal("00:00:59", TimeFormatter.GetFormattedTimeSpan(TimeSpan.FromSeconds(59)));
        Assert.Equal("00:00:00", TimeFormatter.GetFormattedTimeSpan(TimeSpan.FromSeconds(-5)));
    }

    [Fact]
    public void JsonLevelsAndDefaults()
    {
        var fields = (Dictionary<string, object>)MiniJSON.Json.Deserialize(
            "{\"roundTime\":{\"en-US\":90},\"soundVolume\":{\"en-US\":0.5},\"loud\":{\"en-US\":2}," +
            "\"iap\":{\"en-US\":true},\"deckname\":{\"en-US\":\"Toy Box\"},\"nested\":{\"en-US\":{\"a\":1}}}");

        Assert.Null(DictionaryHelperUtil.GetNextJsonLevel(fields, "missing"));
        Assert.Null(DictionaryHelperUtil.GetNextJsonLevel(null, "roundTime"));
        Assert.Equal(90, DictionaryHelperUtil.GetDictInt(DictionaryHelperUtil.GetNextJsonLevel(fields, "roundTime"), "en-US", 60));
        Assert.Equal(60, DictionaryHelperUtil.GetDictInt(DictionaryHelperUtil.GetNextJsonLevel(fields, "missing"), "en-US", 60));
        Assert.Equal(0.5f, DictionaryHelperUtil.GetDictFloat(DictionaryHelperUtil.GetNextJsonLevel(fields, "soundVolume"), "en-US", 1f));
        Assert.Equal(2f, DictionaryHelperUtil.GetDictFloat(DictionaryHelperUtil.GetNextJsonLevel(fields, "loud"), "en-US", 1f));
        Assert.Equal(1f, DictionaryHelperUtil.GetDictFloat(DictionaryHelperUtil.GetNextJsonLevel(fields, "roundTime"), "fr-FR", 1f));
        Assert.True(DictionaryHelperUtil.GetDictValue<bool>(DictionaryHelperUtil.GetNextJsonLevel(fields, "iap"), "en-US", false));
        Assert.False(DictionaryHelperUtil.GetDictValue<bool>(DictionaryHelperUtil.GetNextJsonLevel(fields, "l33t"), "en-US", false));
        Assert.Equal("Toy Box", DictionaryHelperUtil.GetDictString(DictionaryHelperUtil.GetNextJsonLevel(fields, "deckname"), "en-US"));
        Assert.Equal(string.Empty, DictionaryHelperUtil.GetDictString(DictionaryHelperUtil.GetNextJsonLevel(fields, "wordList"), "en-US"));
        Assert.Equal(1, DictionaryHelperUtil.GetDictInt(DictionaryHelperUtil.GetNextJsonLevel(DictionaryHelperUtil.GetNextJsonLevel(fields, "nested"), "en-US"), "a", 0));
    }

    [Fact]
    public void GyroPitchIsLevelOnTheForeheadAndSignedByTilt()
    {
        TestStart.FreshData("gyro-");
        Assert.Equal(Quaternion.identity, DeviceRotation.Get());
        SystemInfo.supportsGyroscope = true;
        Assert.True(DeviceRotation.HasGyroscope);

        // The device on its long edge, screen facing out, tipped by pitch: AngleAxis(pitch - 90, up).
        float[] pitches = { 0f, 17f, -17f, 60f, -60f };
        foreach (float pitch in pitches)
        {
            Input.gyro.attitude = Quaternion.AngleAxis(pitch - 90f, Vector3.up);
            float x = DeviceRotation.Get().eulerAngles.x;
            Assert.Equal(pitch, x > 180f ? x - 360f : x, 2);
        }
        EngineHost.Reset();
    }
}
