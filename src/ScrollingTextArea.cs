using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using M8;

/// <summary>
/// On-screen log of debug readouts, its last 20 lines.
/// </summary>
public class ScrollingTextArea : SingletonBehaviour<ScrollingTextArea>
{
    const int MAX_LINES = 20;

    public Text text;

    private List<string> m_lines = new List<string>();

    /// <summary>
    /// Adds the line as a new line, or to the end of the last one.
    /// </summary>
    public void Append(string line, bool newLine)
    {
        if (newLine || m_lines.Count == 0)
        {
            m_lines.Add(line);
        }
        else
        {
            m_lines[m_lines.Count - 1] += line;
        }

        while (m_lines.Count > MAX_LINES)
        {
            m_lines.RemoveAt(0);
        }

        text.text = string.Join("\n", m_lines);
    }
}
