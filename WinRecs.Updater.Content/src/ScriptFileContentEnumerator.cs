/*
 * Splits script text into batches at lines that read GO, ignoring case and surrounding whitespace.
 * Blank lines before a batch are skipped, blank lines inside a batch are kept, and trailing
 * whitespace is trimmed. For example, the lines "", "SELECT 1", " go ", "", "SELECT 2" yield
 * "SELECT 1" and then "SELECT 2".
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace WinRecs.Updater.Content
{
    internal class ScriptFileContentEnumerator
    {
        private const string GO_DELIMITER = "GO";
        private StreamReader reader;
        private string currentLine;
        private StringBuilder buffer = new StringBuilder();

        public ScriptFileContentEnumerator(StreamReader reader)
        {
            this.reader = reader;
        }

        /// <summary>
        /// Makes a single pass over the reader and shares buffer state, so each instance can be
        /// enumerated only once. Text after the last GO is still emitted at the end of input.
        /// </summary>
        public IEnumerable<string> Enumerate()
        {
            string script;
            while (ReadLine())
            {
                if (IsHeaderWhiteSpace())
                {
                    continue;
                }

                if (IsEndOfScript())
                {
                    if (GetBufferedScript(out script))
                        yield return script;
                }
                else
                {
                    AddLineToBuffer();
                }
            }
            if (GetBufferedScript(out script))
                yield return script;
        }

        private bool IsHeaderWhiteSpace()
        {
            return buffer.Length == 0 && string.IsNullOrWhiteSpace(currentLine);
        }

        private bool IsEndOfScript()
        {
            // A line such as GO 5 is not a delimiter, because the whole trimmed line must equal
            // GO.
            return string.Equals(currentLine.Trim(), GO_DELIMITER, System.StringComparison.OrdinalIgnoreCase);
        }

        private bool GetBufferedScript(out string script)
        {
            script = null;
            var s = buffer.ToString();
            buffer.Clear();
            // Consecutive GO lines, or a file holding only blank lines, leave nothing to return,
            // and that batch is dropped rather than yielded as empty.
            if (string.IsNullOrWhiteSpace(s))
            {
                return false;
            }
            script = s.TrimEnd();
            return true;
        }

        private void AddLineToBuffer()
        {
            buffer.AppendLine(currentLine);
        }

        private bool ReadLine()
        {
            return (currentLine = reader.ReadLine()) != null;
        }
    }
}
