using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using M8;

/// <summary>
/// On-screen log of debug readouts; the oldest lines scroll off past maxLines.
/// </summary>
public class ScrollingTextArea : SingletonBehaviour<ScrollingTextArea>
{
    public Text text;
    public int maxLines = 20;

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

        while (m_lines.Count > maxLines)
        {
            m_lines.RemoveAt(0);
        }

        text.text = string.Join("\n", m_lines);
    }
}
