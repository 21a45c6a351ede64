/*
 * Holds one saved setting for the main window. It is either a list column with position, width and
 * visibility, or a non-positional item with only a checked state. ToString writes all six fields
 * as Name, ColumnComponent, Position, Width, Displayed and Checked pairs joined by semicolons,
 * with booleans as 1 or 0. The string constructor parses such text from the end backwards, one
 * field per step. The other two constructors build a setting directly and leave the fields they
 * don't take at their defaults.
 */
using System;

namespace Belviren.KeyManagement
{

    /// <summary>
    /// This class holds the user settings for one column or item to show on MainWindow
    /// </summary>
    [Serializable]
    public class ColumnSetting
    {
        #region Constructors
        /// <summary>
        /// Constructor to initialize an instance of this class.
        /// </summary>
        /// <param name="serializedInput">string to be deserialized</param>
        public ColumnSetting(string serializedInput)
        {
            // ToString ends its output with a semicolon; drop it so the last field is "Checked=x"
            if (serializedInput.EndsWith(";", StringComparison.Ordinal))
            {
                serializedInput = serializedInput.Remove(serializedInput.Length - 1);
            }
            // Find the last semicolon to drop the terminating "Checked=x"
            int lastSemicolonIdx = serializedInput.LastIndexOf(';');
            // Fields are read by their place from the end, not by key, so the segments must come
            // in the order ToString writes them. With
            // "Name=Key;ColumnComponent=1;Position=2;Width=120;Displayed=1;Checked=0" this step
            // takes "Checked=0", keeps "0" after the '=', and stores false.
            string temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            // Only 1 gives true; any other integer gives false, and text that is not an integer
            // makes int.Parse throw FormatException.
            SetIsChecked(int.Parse(temp) == 1);
            // Cutting at the semicolon leaves "...;Width=120;Displayed=1" for the next step; if no
            // semicolon is left, LastIndexOf returns -1 and Remove(-1) throws
            // ArgumentOutOfRangeException.
            serializedInput = serializedInput.Remove(lastSemicolonIdx);

            // Drop terminating "Displayed=x"
            lastSemicolonIdx = serializedInput.LastIndexOf(';');
            temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            // Displayed follows the same rule as Checked: 1 is true, every other integer is false.
            SetVisible(int.Parse(temp) == 1);
            serializedInput = serializedInput.Remove(lastSemicolonIdx);

            // Drop terminating "Width=x"
            lastSemicolonIdx = serializedInput.LastIndexOf(';');
            temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            SetWidth(int.Parse(temp));
            serializedInput = serializedInput.Remove(lastSemicolonIdx);

            // Drop terminating "Position=x"
            lastSemicolonIdx = serializedInput.LastIndexOf(';');
            temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            SetPosition(int.Parse(temp));
            serializedInput = serializedInput.Remove(lastSemicolonIdx);

            // Drop terminating "ColumnComponent=x"
            lastSemicolonIdx = serializedInput.LastIndexOf(';');
            temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            // ColumnComponent=1 marks a positional column; any other integer marks a
            // non-positional item.
            SetIsPositional(int.Parse(temp)==1);
            serializedInput = serializedInput.Remove(lastSemicolonIdx);

            // Drop terminating "Name=x"
            lastSemicolonIdx = serializedInput.LastIndexOf(';');
            temp = serializedInput.Substring(lastSemicolonIdx + 1);
            temp = temp.Substring(temp.IndexOf('=') + 1);
            // Only "Name=Key" is left, so LastIndexOf gives -1 and Substring(0) keeps the whole
            // segment. The name is everything after its first '=', so "a=b" survives, but a name
            // containing ';' comes back as only the part after its last semicolon.
            SetName(temp);
        }

        /// <summary>
        /// Constructor to initialize an instance of this class.
        /// </summary>
        /// <param name="name">Name of the column</param>
        /// <param name="position">Position of the column based on index</param>
        /// <param name="width">Width of the column</param>
        /// <param name="visible">Is the column visible</param>
        public ColumnSetting(string name, int position, int width, bool visible)
        {
            SetName(name);
            // Marks the setting as a column; Checked keeps its false initializer.
            SetIsPositional(true);
            SetPosition(position);
            SetWidth(width);
            SetVisible(visible);
        }

        /// <summary>
        /// Constructor to initialize an instance of this class.
        /// </summary>
        /// <param name="name">Name of the column</param>
        /// <param name="checkedState">Is the column checked</param>
        public ColumnSetting(string name, bool checkedState)
        {
            SetName(name);
            // Position, width and visibility keep their defaults of 0, 0 and false, and ToString
            // still writes them.
            SetIsPositional(false);
            SetIsChecked(checkedState);
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Gets name of the column.
        /// </summary>
        internal string GetName()
        {
            return _name;
        }

        internal void SetName(string name)
        {
            _name = name;
        }

        /// <summary>
        /// This is true if the item is a column and false if it is a toolbar config
        /// </summary>
        internal bool GetIsPositional()
        {
            return this._columnComponent;
        }

        internal void SetIsPositional(bool isPositional)
        {
            this._columnComponent = isPositional;
        }

        /// <summary>
        /// Gets position of the column.
        /// </summary>
        internal int GetPosition()
        {
            return _position;
        }

        internal void SetPosition(int position)
        {
            _position = position;
        }

        /// <summary>
        /// Gets the width of the column.
        /// </summary>
        internal int GetWidth()
        {
            return _width;
        }

        internal void SetWidth(int width)
        {
            _width = width;
        }

        /// <summary>
        /// Gets whether the column is displayed or not.
        /// </summary>
        internal bool GetVisible()
        {
            return _displayed;
        }

        internal void SetVisible(bool visible)
        {
            _displayed = visible;
        }

        internal bool GetIsChecked()
        {
            return this._checked;
        }

        internal void SetIsChecked(bool isChecked)
        {
            this._checked = isChecked;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Returns the column setting as a serialized string.
        /// </summary>
        /// <returns>Serialized string of column setting</returns>
        public override string ToString()
        {
            // For new ColumnSetting("Key", 2, 120, true) this yields
            // "Name=Key;ColumnComponent=1;Position=2;Width=120;Displayed=1;Checked=0;".
            return string.Format("Name={0};ColumnComponent={1};Position={2};Width={3};Displayed={4};Checked={5};",
                                 GetName(),
                                 GetIsPositional() ? 1 : 0,
                                 GetPosition(), 
                                 GetWidth(),
                                 GetVisible()? 1: 0,
                                 GetIsChecked()? 1: 0);
        }
        #endregion

        #region Attributes
        private string _name;
        private bool _columnComponent=false;
        private int _position;
        private int _width;
        private bool _displayed;
        private bool _checked=false;
        #endregion
    }
}
