/*
 * Reads delimited text from a file or reader and presents it as a data provider whose rows are
 * string arrays. GetItemProperties runs first, on demand from enumeration: it skips blank lines,
 * reads the first line to name and type the columns, and when that line looks like a header it
 * reads one more line to type the columns from data. Enumeration then splits each remaining line
 * into m_columnCount strings, caches them in m_values, and closes the reader at the end, so later
 * enumerations replay the cache. TextDescriptor converts a cell string to its column type when the
 * value is read.
 */
namespace SysaVo.WinForms.Data
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Globalization;
    using System.Collections.Generic;
    using SysaVo.WinForms.Data.Internal;

    public class TextProvider : IDataProvider
    {
        #region Constructor

        /// <summary>
        /// Does not call Init, so the separators, buffer and culture stay unset until Open is
        /// called.
        /// </summary>
        public TextProvider ()
        {
        }

        public TextProvider (string fileName)
        {
            Open (fileName);
        }

        public TextProvider (TextReader reader)
        {
            Open (reader);
        }

        /// <summary>
        /// Runs on every Open and sets comma and tab separators, '.' as the decimal separator and
        /// the en-US culture, and clears cached columns; a Culture or Separators value set before
        /// Open is therefore overwritten. DateFormat is left alone, so an earlier value survives;
        /// otherwise it is filled from the culture's short date pattern when columns are built.
        /// </summary>
        private void Init ()
        {
            m_separators = new char[] {',', '\t'};
            m_buffer = new StringBuilder ();
            m_useColumnNames = false;
            m_decimalSeparator = '.';
            m_culture = new CultureInfo ("en-US");
            m_columns = null;
        }

        public void Open (string fileName)
        {
            m_reader = File.OpenText (fileName);
            m_closeReader = true;
            Init ();
        }

        public void Open (TextReader reader)
        {
            m_reader = reader;
            // The supplied reader is also marked for closing, so a full enumeration closes the
            // caller's reader as well.
            m_closeReader = true;
            Init ();
        }

        public void Close ()
        {
            // Nulling the reader makes later calls do nothing and makes enumeration replay only
            // cached rows.
            if (m_reader != null)
            {
                m_reader.Close ();
                m_reader = null;
            }
        }

        #endregion

        #region IDataProvider Members

        /// <summary>
        /// Columns are built once and kept in m_columns, and later calls return that object without
        /// reading. With no reader, or with nothing but blank lines, an empty property set is
        /// returned instead.
        /// </summary>
        ItemProperties IDataProvider.GetItemProperties ()
        {
            if (m_columns != null)
                return m_columns;

            if (m_reader == null)
            {
                m_firstLine = null;
                return new ItemProperties (new PropertyDescriptor[0]);
            }
            else
            {
                if (m_dateFormat == null)
                    m_dateFormat = m_culture.DateTimeFormat.ShortDatePattern;
                
                // Blank lines before the first content are skipped.
                m_firstLine = m_reader.ReadLine ();
                while (true)
                {
                    if (m_firstLine == null)
                        return new ItemProperties (new PropertyDescriptor[0]);

                    if (m_firstLine.Length == 0)
                        m_firstLine = m_reader.ReadLine ();
                    else
                        break;
                }
                // A separator as the very first character means an empty leading cell, which is
                // read as a header whose first column is a string column named Legend. Example:
                // ",Jan,Feb" gives the columns Legend, Jan and Feb.
                char ch = m_firstLine[0];
                bool firstColumn = false;
                foreach (char c in m_separators)
                {
                    if (ch == c)
                    {
                        firstColumn = m_useColumnNames = true;
                        break;
                    }
                }

                int col;
                ArrayList columns = new ArrayList ();
                // Stays true only while every cell of the first line is typed string; such an
                // all-text line is then treated as a header.
                bool valueAsDouble = true;
                int maxCharIndex = m_firstLine.Length;
                {
                    int currentCharIndex = 0;
                    col = 0;
                    if (firstColumn)
                    {
                        ++currentCharIndex;
                        columns.Add (new TextDescriptor (this, 0, "Legend", typeof (string)));
                        ++col;
                    }
                    string val;
                    while (true)
                    {
                        // The index advances past each separator, so repeated calls walk the line
                        // one cell at a time. An empty cell counts as a number token and is typed
                        // double.
                        TokenType tt = ProcessToken (m_firstLine, maxCharIndex, ref currentCharIndex, true, out val);
                        Type type = GetColumnType (tt, val);

                        // Text cells become trimmed column names, while numeric or date cells get
                        // "Series n" with n counting from 1, and an empty name falls back to the
                        // column index. Example: "1.5,2" gives Series 1 and Series 2, both double,
                        // and that line stays in m_firstLine to be returned as the first row.
                        string sName = type == typeof (string) ? val.Trim () : "Series " + (col + 1);
                        columns.Add (new TextDescriptor (this, col, sName.Length == 0 ? col.ToString (m_culture) : sName, type));
                        if (type != typeof (string))
                            valueAsDouble = false;

                        if ((tt & TokenType.EndOfLine) != 0)
                            break;

                        ++col;
                    }
                    m_columnCount = columns.Count;

                    m_values = new List<string[]> ();
                    // A header line is consumed here and the next line retypes each column,
                    // keeping the header names, so the header itself is never returned as a row.
                    if (valueAsDouble || m_useColumnNames)
                    {
                        m_firstLine = m_reader.ReadLine ();
                        // If the file ends after the header, ReadLine returns null and the
                        // header column types are kept.
                        maxCharIndex = m_firstLine == null ? 0 : m_firstLine.Length;
                        currentCharIndex = 0;
                        col = 0;
                        if (firstColumn)
                        {
                            // Skips the legend cell, so that column keeps its string type.
                            ProcessToken (m_firstLine, maxCharIndex, ref currentCharIndex, true, out val);
                            ++col;
                        }

                        // Runs to m_columnCount without stopping at the end of the line. Once the
                        // line is used up each call returns an empty token, which counts as a
                        // number, so columns missing from this line are typed double.
                        while (m_firstLine != null && col < m_columnCount)
                        {
                            TokenType tt = ProcessToken (m_firstLine, maxCharIndex, ref currentCharIndex, true, out val);
                            Type type = GetColumnType (tt, val);

                            TextDescriptor td = (TextDescriptor)columns[col];
                            TextDescriptor td2 = new TextDescriptor (this, col, td.Name, type);
                            columns[col] = td2;
                            ++col;
                        }

                        m_useColumnNames = true;
                    }

                    // The typed overload gives a PropertyDescriptor array rather than an object
                    // array.
                    PropertyDescriptor[] pds = (PropertyDescriptor[])columns.ToArray (typeof (PropertyDescriptor));
                    m_columns = new ItemProperties (pds);
                    return m_columns;
                }
            }
        }

        #endregion

        #region Interface

        public string Separators
        {
            // Every character of the string is a separator; the getter rebuilds the string from
            // the array.
            get {return new string (m_separators);}
            set {m_separators = value.ToCharArray ();}
        }

        public string DateFormat
        {
            get {return m_dateFormat;}
            set {m_dateFormat = value;}
        }

        public CultureInfo Culture
        {
            get {return m_culture;}
            // Only the first character of the culture's decimal separator is kept. ProcessToken
            // tests the decimal separator before the separators, so a culture whose decimal
            // separator is ',' stops ',' from splitting cells.
            set {m_culture = value; m_decimalSeparator = m_culture.NumberFormat.NumberDecimalSeparator[0];}
        }
        #endregion

        #region Private functions

        /// <summary>
        /// Copies one cell into m_buffer, starting at currentCharIndex. Quotes toggle string mode,
        /// in which separators are kept as text, and outside quotes a backslash escapes a following
        /// quote, n or t. When parse is set, a cell made only of digits, '-' and the decimal
        /// separator is flagged Number, including an empty cell; any other cell is flagged String.
        /// EndOfLine is added when the index reaches the line length.
        /// </summary>
        private TokenType ProcessToken (string line, int lenght, ref int currentCharIndex, bool parse, out string currentValue)
        {
            char ch;
            int currentOutPutIndex = 0;
            bool isString = false;
            bool isPotentialNumber = true;
            bool escape = false;
            TokenType tokenType = 0;
            bool nextToken = false;

            m_buffer.Length = 0;
            while (!nextToken)
            {
                // Running off the line ends the token without a separator; this is how the last
                // cell is detected.
                if (currentCharIndex >= lenght)
                    break;

                ch = line[currentCharIndex];
                bool resetEscape = true;

                switch (ch)
                {
                    case '\\':
                        resetEscape = false;
                        if (isString)
                        {
                            // Inside quotes a backslash is literal text and starts no escape.
                            m_buffer.Append ('\\');
                            break;
                        }
                        // A second backslash cancels the first, so two backslashes give one in the
                        // output.
                        escape = !escape;
                        if (escape)
                        {
                            // The backslash is written as a placeholder that the next quote, n or
                            // t overwrites.
                            m_buffer.Append ('\\');
                            ++currentOutPutIndex;
                            isPotentialNumber = false;
                        }
                        break;

                    case '"':
                        if (escape && !isString)
                        {
                            // Overwrites the placeholder, so a backslash and quote outside quotes
                            // give a literal quote.
                            m_buffer[currentOutPutIndex - 1] = '"';
                        }
                        else
                        {
                            isString = !isString;
                        }
                        isPotentialNumber = false;
                        break;

                    case 'n':
                        if (escape)
                        {
                            // A backslash and n outside quotes become a CR LF pair, so the output
                            // index advances by one more.
                            m_buffer[currentOutPutIndex - 1] = '\r';
                            m_buffer.Append ('\n');
                        }
                        else
                        {
                            m_buffer.Append ('n');
                        }
                        ++currentOutPutIndex;
                        isPotentialNumber = false;
                        break;

                    case 't':
                        if (escape)
                        {
                            m_buffer[currentOutPutIndex - 1] = '\t';
                        }
                        else
                        {
                            m_buffer.Append ('t');
                            ++currentOutPutIndex;
                        }
                        isPotentialNumber = false;
                        break;

                    // A NUL character ends the cell in the same way a separator does.
                    case '\0':
                        nextToken = true;
                        break;

                    default:
                        if (ch == '\n' && currentOutPutIndex == 0)
                            break;
                        bool canAppend = true;
                        // This test looks only at characters: "1-2" is flagged Number and typed
                        // double, and TextDescriptor later falls back to the raw string when
                        // parsing fails.
                        if (ch < '0' || ch > '9')
                        {
                            if (ch != m_decimalSeparator && ch != '-')
                            {
                                foreach (char c in m_separators)
                                {
                                    if (ch == c)
                                    {
                                        // Inside quotes a separator is kept as text; outside
                                        // quotes it ends the cell and is not copied.
                                        canAppend = isString;
                                        nextToken = !isString;
                                        break;
                                    }
                                }
                                if (!nextToken)
                                    isPotentialNumber = false;
                            }
                        }
                        if (canAppend)
                        {
                            m_buffer.Append (ch);
                            ++currentOutPutIndex;
                        }
                        break;
                }
                if (resetEscape)
                    escape = false;
                ++currentCharIndex;
            }

            currentValue = m_buffer.ToString ();
            if (parse)
            {
                if (isPotentialNumber)
                    tokenType |= TokenType.Number;
                else
                    tokenType |= TokenType.String;
            }
            // A trailing separator also reaches this point, so "a," reports the end of line
            // together with the cell "a".
            if (currentCharIndex == lenght)
                tokenType |= TokenType.EndOfLine;
            
            return tokenType;
        }

        /// <summary>
        /// Number tokens are double. Any other text becomes DateTime when it matches DateFormat
        /// exactly in the current culture, and otherwise it is string.
        /// </summary>
        private Type GetColumnType (TokenType tokenType, string currentValue)
        {
            if ((tokenType & TokenType.Number) != 0)
                return typeof (double);

            if (currentValue == null)
                return typeof (string);

            DateTime dt;
            if (DateTime.TryParseExact (currentValue, m_dateFormat, m_culture, DateTimeStyles.None, out dt))
                return typeof (DateTime);
            
            return typeof (string);
        }
        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator ()
        {
            if (m_reader != null)
            {
                // Builds columns first if needed, since that reads the first line and sets
                // m_columnCount and m_values.
                if (m_columns == null)
                {
                    ((IDataProvider)this).GetItemProperties ();
                }
                // Rows cached by an earlier enumeration that did not finish are replayed before
                // reading continues from the reader.
                int cached = m_values == null ? 0 : m_values.Count;
                for (int k = 0; k < cached; ++k)
                    yield return m_values[k];
                // Rows already read are returned first; otherwise enumeration starts from the
                // cached first line, so the line already read for typing is still returned as a row.
                for (string str = cached == 0 ? m_firstLine : m_reader.ReadLine (); str != null; str = m_reader.ReadLine ())
                {
                    int currentCharIndex = 0;
                    int maxCharIndex = str.Length;

                    // Each row has exactly m_columnCount cells: missing trailing cells are null
                    // and any cells beyond the count are ignored. With parse off, only the
                    // EndOfLine flag matters here.
                    string[] values = new string[m_columnCount];
                    for (int i = 0; i < m_columnCount; ++i)
                    {
                        string val;
                        TokenType tt = ProcessToken (str, maxCharIndex, ref currentCharIndex, false, out val);
                        values[i] = val;
                        if ((tt & TokenType.EndOfLine) != 0)
                        {
                            ++i;
                            for (;i < m_columnCount; ++i)
                                values[i] = null;
                        }
                    }

                    // Each row read is appended to the cache, so the whole file ends up in memory.
                    m_values.Add (values);
                    yield return values;
                }
                // After the last line the reader is closed and dropped, so later enumerations take
                // the m_values branch and replay the cache.
                if (m_closeReader)
                {
                    if (m_reader != null)
                    {
                        m_reader.Close ();
                        m_reader = null;
                    }
                }
            }
            else if (m_values != null)
            {
                foreach (string[] values in m_values)
                    yield return values;
            }
        }
        #endregion

        #region Private fields

        private TextReader m_reader;
        private char[] m_separators;
        /// <summary>
        /// Holds the line examined while typing, and afterwards the first data line so that
        /// enumeration can return it.
        /// </summary>
        private string m_firstLine;
        private StringBuilder m_buffer;
        private int m_columnCount;
        private bool m_useColumnNames;
        private char m_decimalSeparator;
        private bool m_closeReader;
        private ItemProperties m_columns;
        private string m_dateFormat;
        /// <summary>
        /// Every row returned so far; it is replayed once the reader is gone.
        /// </summary>
        private List<string[]> m_values;
        private CultureInfo m_culture;

        #endregion

        #region Inner class

        /// <summary>
        /// Reads one column of a row array and converts it to the descriptor's type each time a
        /// value is read.
        /// </summary>
        private class TextDescriptor: TypedPropertyDescriptor
        {
            public TextDescriptor (TextProvider textProvider, int column, string name, Type type): base (name, type)
            {
                m_currentColumn = column;
                m_textProvider = textProvider;
            }

            #region Overrides
            /// <summary>
            /// Null or empty cells give null, and text that fails to parse is returned as the raw
            /// string rather than thrown, so a double column can yield a string. Culture and
            /// DateFormat are read from the provider at each call, so changing them after typing
            /// changes how cells parse.
            /// </summary>
            public override object GetValue (object obj)
            {
                string[] validStringArray = (string[])obj;
                string validString = validStringArray[m_currentColumn];
                if (validString == null || validString.Length == 0) 
                    return null;

                try
                {
                    switch (Type.GetTypeCode (PropertyType))
                    {
                        case TypeCode.String:
                            return validString;
                        case TypeCode.Int32:
                            return int.Parse (validString, m_textProvider.m_culture);
                        case TypeCode.Double:
                            return double.Parse (validString, m_textProvider.m_culture);
                        case TypeCode.DateTime:
                            return DateTime.ParseExact (validString, m_textProvider.DateFormat, m_textProvider.Culture);
                        default:
                            return validString;
                    }
                }
                catch (FormatException)
                {
                    return validString;
                }
            }
            #endregion

            #region privates
            private int m_currentColumn;
            private TextProvider m_textProvider;
            #endregion
 
        }
        #endregion
    }
}
