/*
 * Renders a text table as a string of box-drawing characters. A grid holds a list of Column
 * headers and a list of Row values, and ToString lays them out line by line with each cell centred
 * in its column. The 24 border glyphs come from one of three built-in sets or a caller-supplied
 * array, all indexed by GraphIndex in six groups of four: left edge, fill, column separator and
 * right edge. The Line-based constructor builds such an array by picking single or double strokes
 * for each edge. ToString writes its computed layout back into each Column, namely the wrapped
 * header lines and a width when none was set, so later calls reuse those widths. Dispose empties
 * both lists and disposes each column.
 */
namespace RtssKill
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    public class StringGrid : IDisposable
    {
        /// <summary>
        /// Per-instance glyph array that starts as the single-stroke set. The Line-based
        /// constructor overwrites it entry by entry and then installs it as CustomGraph. Because
        /// each grid has its own copy of this field, that editing never changes another grid's
        /// glyphs.
        /// </summary>
        private string[] internalCustomStrings = new string[] {
#region Single
            "┌", //[0]
            "─", //[1]
            "┬", //[2]
            "┐", //[3]
            "│", //[4]
            " ", //[5]
            "│", //[6]
            "│", //[7]
            "├", //[8]
            "─", //[9]
            "┼", //[10]
            "┤", //[11]
            "│", //[12]
            " ", //[13]
            "│", //[14]
            "│", //[15]
 
            "├", //[16]
            "─", //[17]
            "┼", //[18]
            "┤", //[19]
            "└", //[20]
            "─", //[21]
            "┴", //[22]
            "┘", //[23]
        #endregion
        };
        /// <summary>
        /// Columns are drawn in list order. While this list is empty, ToString draws nothing and
        /// returns the type name.
        /// </summary>
        public List<Column> Columns = new List<Column>();
        /// <summary>
        /// Each row's Values are matched to Columns by position. Missing values print blank, and
        /// values beyond the column count are not printed.
        /// </summary>
        public List<Row> Rows = new List<Row>();
        /// <summary>
        /// Glyphs for GraphType.Normal, stored at index 0 of GraphArray: a double-stroke outer
        /// frame with single-stroke inner lines.
        /// </summary>
        private static string[] graphCharsDefault = new string[] {
#region Default
            "╔", //[0]
            "═", //[1]
            "╤", //[2]
            "╗", //[3]
            "║", //[4]
            " ", //[5]
            "│", //[6]
            "║", //[7]
 
            
            "╟", //[8]
            "─", //[9]
            "┼", //[10]
            "╢", //[11]
            "║", //[12]
            " ", //[13]
            "│", //[14]
            "║", //[15]
 
            "╟", //[16]
            "─", //[17]
            "┼", //[18]
            "╢", //[19]
            "╚", //[20]
            "═", //[21]
            "╧", //[22]
            "╝", //[23]
        #endregion
        };
        /// <summary>
        /// Glyphs for GraphType.Single, stored at index 1 of GraphArray.
        /// </summary>
        private static string[] graphCharSingleBar = new string[] {
#region Single
            "┌", //[0]
            "─", //[1]
            "┬", //[2]
            "┐", //[3]
            "│", //[4]
            " ", //[5]
            "│", //[6]
            "│", //[7]
            "├", //[8]
            "─", //[9]
            "┼", //[10]
            "┤", //[11]
            "│", //[12]
            " ", //[13]
            "│", //[14]
            "│", //[15]
 
            "├", //[16]
            "─", //[17]
            "┼", //[18]
            "┤", //[19]
            "└", //[20]
            "─", //[21]
            "┴", //[22]
            "┘", //[23]
        #endregion
        };
        /// <summary>
        /// Plain ASCII glyphs that ToString uses in place of the chosen style whenever the UI
        /// language is not English.
        /// </summary>
        private static string[] graphNonEnglisheBar = new string[] {
#region NonEnglish
            "*", //[0]
            "=", //[1]
            "*", //[2]
            "*", //[3]
            "|", //[4]
            " ", //[5]
            "|", //[6]
            "|", //[7]
 
            "|", //[8]
            "-", //[9]
            "+", //[10]
            "|", //[11]
            "|", //[12]
            " ", //[13]
            "|", //[14]
            "|", //[15]
 
            "|", //[16]
            "-", //[17]
            "+", //[18]
            "|", //[19]
            "*", //[20]
            "-", //[21]
            "*", //[22]
            "*", //[23]
        #endregion
        };
        /// <summary>
        /// Captured when the grid is created, so ToString checks the UI culture from construction
        /// time, not from the time of the call.
        /// </summary>
        private CultureInfo Culture = CultureInfo.CurrentUICulture;
        /// <summary>
        /// Indexed by (int)CurGraph for the two built-in styles only. Custom is read from
        /// CustomGraph instead and never indexes this two-element array.
        /// </summary>
        private string[][] GraphArray = new string[][] { graphCharsDefault, graphCharSingleBar };
 
        /// <summary>
        /// Grid layout style.
        /// </summary>
        public enum GraphType : int
        {
            /// <summary>
            /// Draws with graphCharsDefault.
            /// </summary>
            Normal = 0,
            /// <summary>
            /// Draws with graphCharSingleBar.
            /// </summary>
            Single = 1,
            /// <summary>
            /// Draws with CustomGraph, which must then hold exactly 24 strings, or ToString returns
            /// an empty string.
            /// </summary>
            Custom = 2,
        }
        /// <summary>
        /// A separate char index array.
        /// </summary>
        public enum GraphIndex : int
        {
            /// <summary>
            /// Top border: left corner, a fill repeated Width times per column, a junction between
            /// columns, and the right corner.
            /// </summary>
            HTLeft = 0,
            HTBar = 1,
            HTSep = 2,
            HTRight = 3,

            /// <summary>
            /// Header text lines: the left edge, the column separator and the right edge. ToString
            /// never reads the fill entry.
            /// </summary>
            HLeft = 4,
            HBar = 5,
            HSep = 6,
            HRight = 7,

            /// <summary>
            /// Rule between the header and the first row. It is drawn only when there is at least
            /// one row.
            /// </summary>
            ITLeft = 8,
            ITBar = 9,
            ITSep = 10,
            ITRight = 11,

            /// <summary>
            /// Row text lines. As with the header, ToString never reads the fill entry.
            /// </summary>
            ILeft = 12,
            IBar = 13,
            ISep = 14,
            IRight = 15,
 
            /// <summary>
            /// Rule drawn between consecutive rows, but not after the last row.
            /// </summary>
            IBLeft = 16,
            IBBar = 17,
            IBSep = 18,
            IBRight = 19,
 
            /// <summary>
            /// Bottom border, drawn whenever there is at least one column.
            /// </summary>
            BLeft = 20,
            BBar = 21,
            BSep = 22,
            BRight = 23,
        }
        /// <summary>
        /// The drawing style of a simplified version of the graph line.
        /// </summary>
        public enum Line
        {
            Single = 0,
            Double = 1,
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        public StringGrid()
        {           
            // Normal style with indent 0. Several overloads chain to this constructor before
            // adding columns, titles or Line-built glyphs.
            this.CurGraph = GraphType.Normal;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(int indent)
            : this()
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        public StringGrid(GraphType graphType)
        {
            // This constructor does not chain to the parameterless one, so Indent keeps its
            // default of 0.
            this.CurGraph = graphType;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="graphType">the grid style.</param>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(GraphType graphType, int indent)
            : this(graphType)
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="customGraph">The user-defined graph style.the default is "╔ ═ ╤ ╗ ║ ║ ╟ ─ ┼ ╢ ║  ║ ╟ ─ ┼ ╢ ║ ╚ ═ ╧ ╝".</param>
        /// <param name="grtype">The grid style.</param>
        public StringGrid(string[] customGraph, GraphType grtype)
        {
            // CustomGraph is read only when grtype is Custom. With Normal or Single, the array is
            // stored but the built-in set is drawn.
            this.CurGraph = grtype;
            this.CustomGraph = customGraph;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="customGraph">The user-defined graph style.the default is "╔ ═ ╤ ╗ ║ ║ ╟ ─ ┼ ╢ ║  ║ ╟ ─ ┼ ╢ ║ ╚ ═ ╧ ╝".</param>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(string[] customGraph, int indent)
            : this(customGraph, GraphType.Custom)
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        public StringGrid(params Column[] columns)
            : this()
        {
            // Columns are added as given and in order. ToString later modifies these same Column
            // objects, and Dispose disposes them.
            foreach (Column stringGridColumn in columns)
            {
                this.Columns.Add(stringGridColumn);
            }
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">>Set the indentation for the display.</param>
        public StringGrid(int indent, params Column[] columns)
            : this(columns)
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(int indent, string[] customGraph, params Column[] columns)
            : this(indent, columns)
        {
            // Replaces the Normal style set by the chained constructors, so the caller's array is
            // the one drawn.
            this.CustomGraph = customGraph;

            this.CurGraph = GraphType.Custom;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="titles">Multiple column headers.</param>
        public StringGrid(params string[] titles)
            : this()
        {
            foreach (var title in titles)
            {
                // Each title becomes a column with height 1 and automatic width.
                this.Columns.Add(new Column(title));
            }
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        /// <param name="titles">Multiple column headers.</param>
        public StringGrid(int indent, params string[] titles)
            : this(titles)
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(int indent, string[] customGraph, params string[] titles)
            : this(titles)
        {
            // Works like the titles overload and then switches drawing to the caller's glyph
            // array.
            this.CustomGraph = customGraph;

            this.CurGraph = GraphType.Custom;

            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        public StringGrid(
            int indent,
            Line left,
            Line right,
            Line sep,
            Line headerBar,
            Line itemBar)
            :this(left,
            right,
            sep,
            headerBar,
            itemBar)
        {
            this.Indent = indent;
        }
        /// <summary>
        /// Create a StringGrid.
        /// </summary>
        /// <param name="indent">Set the indentation for the display.</param>
        /// <param name="columns">Columns.</param>
        public StringGrid(
            int indent,
            Line left,
            Line right,
            Line sep,
            Line headerBar,
            Line itemBar,
            params Column[] columns)
            : this(indent,
            left,
            right,
            sep,
            headerBar,
            itemBar)
        {
            foreach (Column stringGridColumn in columns)
            {
                this.Columns.Add(stringGridColumn);
            }
        }
        /// <summary>
        /// Create a StringGrid. The indent of the view is 0 by default.
        /// </summary>
        public StringGrid(
            Line left,
            Line right,
            Line sep,
            Line headerBar,
            Line itemBar) : this()
        {
            // Both fill entries for text lines stay blank. ToString does not read them, but
            // keeping them filled leaves all 24 slots set.
            this.internalCustomStrings[GraphIndex.HBar.GetHashCode()] =
            this.internalCustomStrings[GraphIndex.IBar.GetHashCode()] = " ";
 
            #region char
            // The left stroke sets the header and item text edges. The top-left corner also
            // follows headerBar, and the three lower left junctions follow itemBar. For example,
            // left Double with headerBar Single gives ╓ at the top.
            if (left == Line.Double)
            {
                this.internalCustomStrings[GraphIndex.HLeft.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.ILeft.GetHashCode()] = "║";
                this.internalCustomStrings[GraphIndex.HTLeft.GetHashCode()] =
                headerBar == Line.Double ? "╔" : "╓";
 
                if (itemBar == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITLeft.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBLeft.GetHashCode()] = "╠";
                    this.internalCustomStrings[GraphIndex.BLeft.GetHashCode()] = "╚";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITLeft.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBLeft.GetHashCode()] = "╟";
                    this.internalCustomStrings[GraphIndex.BLeft.GetHashCode()] = "╙";
                }
            }
            else
            {
                this.internalCustomStrings[GraphIndex.HLeft.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.ILeft.GetHashCode()] = "│";
                this.internalCustomStrings[GraphIndex.HTLeft.GetHashCode()] =
                headerBar == Line.Double ? "╒" : "┌";

                if (itemBar == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITLeft.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBLeft.GetHashCode()] = "╞";
                    this.internalCustomStrings[GraphIndex.BLeft.GetHashCode()] = "╘";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITLeft.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBLeft.GetHashCode()] = "├";
                    this.internalCustomStrings[GraphIndex.BLeft.GetHashCode()] = "└";
                }
            }
            // The header bar style picks the top border fill and the top-row junctions. The right
            // edge of both header and item text lines is also set here, from right alone.
            if(headerBar == Line.Double)
            {
                this.internalCustomStrings[GraphIndex.HTBar.GetHashCode()] = "═";
                if (sep == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.HTSep.GetHashCode()] = "╦";
                    this.internalCustomStrings[GraphIndex.HSep.GetHashCode()] = "║";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.HTSep.GetHashCode()] = "╤";
                    this.internalCustomStrings[GraphIndex.HSep.GetHashCode()] = "│";
                }
                if (right == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.HTRight.GetHashCode()] = "╗";
                    this.internalCustomStrings[GraphIndex.HRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IRight.GetHashCode()] = "║";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.HTRight.GetHashCode()] = "╕";
                    this.internalCustomStrings[GraphIndex.HRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IRight.GetHashCode()] = "│";
                }
            }
            else
            {
                this.internalCustomStrings[GraphIndex.HTBar.GetHashCode()] = "─";
                if (sep == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.HTSep.GetHashCode()] = "╥";
                    this.internalCustomStrings[GraphIndex.HSep.GetHashCode()] = "║";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.HTSep.GetHashCode()] = "┬";
                    this.internalCustomStrings[GraphIndex.HSep.GetHashCode()] = "│";
                }
                if (right == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.HTRight.GetHashCode()] = "╖";
                    this.internalCustomStrings[GraphIndex.HRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IRight.GetHashCode()] = "║";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.HTRight.GetHashCode()] = "┐";
                    this.internalCustomStrings[GraphIndex.HRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IRight.GetHashCode()] = "│";
                }
            }

            // The item bar style drives the header-to-items rule, the between-rows rules and the
            // bottom border alike, so those three always share one stroke. Their column junctions
            // combine this style with sep.
            if (itemBar == Line.Double)
            {
                this.internalCustomStrings[GraphIndex.ITBar.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.IBBar.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.BBar.GetHashCode()] = "═";
                if (right == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBRight.GetHashCode()] = "╣";
                    this.internalCustomStrings[GraphIndex.BRight.GetHashCode()] = "╝";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBRight.GetHashCode()] = "╡";
                    this.internalCustomStrings[GraphIndex.BRight.GetHashCode()] = "╛";                    
                }

                if (sep == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITSep.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBSep.GetHashCode()] = "╬";

                    this.internalCustomStrings[GraphIndex.ISep.GetHashCode()] = "║";
                    this.internalCustomStrings[GraphIndex.BSep.GetHashCode()] = "╩";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITSep.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBSep.GetHashCode()] = "╪";

                    this.internalCustomStrings[GraphIndex.ISep.GetHashCode()] = "│";
                    this.internalCustomStrings[GraphIndex.BSep.GetHashCode()] = "╧";
                }
            }
            else
            {
                this.internalCustomStrings[GraphIndex.ITBar.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.IBBar.GetHashCode()] =
                this.internalCustomStrings[GraphIndex.BBar.GetHashCode()] = "─";
                
                if (right == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBRight.GetHashCode()] = "╢";
                    this.internalCustomStrings[GraphIndex.BRight.GetHashCode()] = "╜";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITRight.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBRight.GetHashCode()] = "┤";
                    this.internalCustomStrings[GraphIndex.BRight.GetHashCode()] = "┘";
                }

                if (sep == Line.Double)
                {
                    this.internalCustomStrings[GraphIndex.ITSep.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBSep.GetHashCode()] = "╫";
                    this.internalCustomStrings[GraphIndex.ISep.GetHashCode()] = "║";
                    this.internalCustomStrings[GraphIndex.BSep.GetHashCode()] = "╨";
                }
                else
                {
                    this.internalCustomStrings[GraphIndex.ITSep.GetHashCode()] =
                    this.internalCustomStrings[GraphIndex.IBSep.GetHashCode()] = "┼";
                    this.internalCustomStrings[GraphIndex.ISep.GetHashCode()] = "│";
                    this.internalCustomStrings[GraphIndex.BSep.GetHashCode()] = "┴";
                }
            }
            #endregion
            // Installing the built array and switching to Custom makes ToString read these glyphs.
            // CustomGraph and the field then refer to the same array.
            this.CustomGraph = internalCustomStrings;
            this.CurGraph = GraphType.Custom;
        }

        /// <summary>
        /// Set the indentation for the display.
        /// </summary>
        public int Indent
        {
            // Number of spaces before each output line, applied by left-padding the line's first
            // glyph to Indent + 1. ToString resets a negative value to 0.
            get;
            set;
        }
        /// <summary>
        /// Set a custom canvas style.
        /// </summary>
        public string[] CustomGraph
        {
            // When CurGraph is Custom, this must have exactly 24 entries ordered as GraphIndex.
            get;
            set;
        }
        /// <summary>
        /// Current canvas style.
        /// </summary>
        private GraphType CurGraph
        {
            // Set only by the constructors. ToString uses it to choose between GraphArray and
            // CustomGraph.
            get;
            set;
        }
        /// <summary>
        /// Builds the whole table in one pass: top border, header lines, a header rule when rows
        /// exist, rows with rules between them, and the bottom border, each line ending in a
        /// newline. It stores the wrapped header lines and any derived Width in each Column, so a
        /// width derived on the first call is reused on later calls even if the titles change. With
        /// no columns it returns the type name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            string[] curGraphChars;
            // Any UI language other than English forces the ASCII set, whatever CurGraph or
            // CustomGraph hold.
            if (string.Compare(
            this.Culture.TwoLetterISOLanguageName, 
            "en",
            StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                curGraphChars = graphNonEnglisheBar;
            }
            else
            {
                curGraphChars = (this.CurGraph == GraphType.Custom) ?
                    this.CustomGraph : this.GraphArray[(int)this.CurGraph];
                // A Custom array that is null, or not exactly as long as the built-in sets (24),
                // makes ToString return an empty string before anything is drawn.
                if (this.CurGraph == GraphType.Custom &&
                    (curGraphChars == null || curGraphChars.Length != graphCharsDefault.Length))
                {
                    return sb.ToString();
                }
            }
            // Clamped so the PadLeft(Indent + 1) calls below always get a width of at least 1.
            if (this.Indent < 0)
            {
                this.Indent = 0;
            }
            // maxHeight is the largest column Height, and it sets how many header text lines every
            // column gets.
            int maxHeight = 0;
            if (this.Columns.Count > 0)
            {
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    Column col = this.Columns[i];
                    if (col.Height > maxHeight)
                    {
                        maxHeight = col.Height;
                    }
                    // Heights below 1 are raised to 1 so each title has at least one line to wrap
                    // into.
                    if (col.Height < 1)
                    {
                        col.Height = 1;
                    }
                }
                #region Column Border
                // The first glyph of every line is left-padded to Indent + 1, which places Indent
                // spaces before the frame.
                sb.Append(
                    curGraphChars[GraphIndex.HTLeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    Column col = this.Columns[i];
                    string title = string.Empty;
                    if (col != null)
                    {
                        title = col.ToString();
                    }
                    // Splitting on spaces drops runs of blanks, so titles wrap only at word
                    // boundaries. The first Height words take a line each, and every remaining
                    // word is appended to the last line. For example, 'Process Id Name' with
                    // Height 2 gives 'Process' and 'Id Name'.
                    col.strs = title.Split(
                    new string[]{" "},
                    StringSplitOptions.RemoveEmptyEntries);
                    int len = col.strs.Length;
                    col.HeaderString = new List<string>();

                    for (int j = 0; j < col.Height; j++)
                    {
                        if (j < len)
                        {
                            col.HeaderString.Add(col.strs[j]);
                        }
                    }
                    for (int j = col.Height; j < col.strs.Length; j++)
                    {
                        col.HeaderString[col.Height - 1] +=
                            string.Format(" {0}", col.strs[j]);
                    }
                    // Blank lines are inserted at the top so every column has maxHeight lines,
                    // which bottom-aligns shorter headers. A title with fewer words than its
                    // Height is padded the same way.
                    int missingLines = maxHeight - col.HeaderString.Count;
                    for (int j = 0; j < missingLines; j++)
                    {
                        col.HeaderString.Insert(0, string.Empty);
                    }
                    // A Width below 1 means automatic: the longest header line plus 2. For
                    // example, 'Id Name' (7 characters) gives 9. Cell values never widen a column;
                    // they are cut to this width later.
                    if (col.Width < 1)
                    {
                        int maxWidth = 0;
                        for (int j = 0; j < maxHeight; j++)
                        {
                            int w = col.HeaderString[j].Length;
                            if (w > maxWidth)
                            {
                                maxWidth = w;
                            }
                        }
                        col.Width = maxWidth + 2;
                    }

                    // Fill glyphs are repeated Width times, so each column's interior is exactly
                    // Width characters wide on every line.
                    for (int j = 0; j < col.Width; j++)
                    {
                        sb.Append(curGraphChars[GraphIndex.HTBar.GetHashCode()]);
                    }
                    if (i < this.Columns.Count - 1)
                    {
                        sb.Append(curGraphChars[GraphIndex.HTSep.GetHashCode()]);
                    }
                }
                sb.AppendLine(curGraphChars[GraphIndex.HTRight.GetHashCode()]);
                #endregion
                #region Column Title
                for (int j = 0; j < maxHeight; j++)
                {
                    sb.Append(
                        curGraphChars[GraphIndex.HLeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        Column col = this.Columns[i];
                        // Header text longer than the column is cut on the right.
                        string t = col.HeaderString[j];
                        if (t.Length > col.Width)
                        {
                            t = t.Substring(0, col.Width);
                        }

                        #region LR
                        // Centring puts l = (Width - length) / 2 spaces on the left by
                        // right-aligning the text in a field of h = l + length. The next glyph is
                        // then padded to Width + 1 - h so the cell totals Width. For Width 9 and
                        // 'Id': l = 3, h = 5, and 4 spaces precede the separator. An odd leftover
                        // space lands on the right.
                        int x = col.Width - t.Length;
                        int l = x / 2;
                        int h = l + t.Length;
                        // Produces a composite format string such as {0,5}, whose positive
                        // alignment right-aligns the argument.
                        string ss = string.Format("{0}0,{1}{2}", "{", h, "}");
                        h = col.Width + 1 - h;
                        if (h < 0)
                        {
                            h = 0;
                        }
                        #endregion
                        sb.AppendFormat(ss, t);
                        if(i < this.Columns.Count - 1)
                        {
                            sb.Append(curGraphChars[GraphIndex.HSep.GetHashCode()].PadLeft(h));
                        }
                        else
                        {
                            sb.Append(curGraphChars[GraphIndex.HRight.GetHashCode()].PadLeft(h));
                        }
                    }
                    sb.AppendLine();
                }
                #endregion
                #region Cell
                // With no rows, the header lines are followed directly by the bottom border.
                if (this.Rows.Count > 0)
                {
                    sb.Append(
                        curGraphChars[GraphIndex.ITLeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                    for (int i = 0; i < this.Columns.Count; i++)
                    {
                        Column col = this.Columns[i];
                        for (int j = 0; j < col.Width; j++)
                        {
                            sb.Append(curGraphChars[GraphIndex.ITBar.GetHashCode()]);
                        }
                        if (i != this.Columns.Count - 1)
                        {
                            sb.Append(curGraphChars[GraphIndex.ITSep.GetHashCode()]);
                        }
                    }
                    sb.AppendLine(curGraphChars[GraphIndex.ITRight.GetHashCode()]);
                }
                for (int i = 0; i < this.Rows.Count; i++)
                {                    
                    sb.Append(
                        curGraphChars[GraphIndex.ILeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                    for (int j = 0; j < this.Columns.Count; j++)
                    {
                        Column col = this.Columns[j];

                        // A row shorter than Columns leaves the remaining cells blank, and a null
                        // value also prints blank.
                        int length = this.Rows[i].Values.Length;

                        string value = string.Empty;
                        if (j < length)
                        {
                            object cellValue = this.Rows[i].Values[j];
                            value = (cellValue != null) ? this.Rows[i].Values[j].ToString()
                                : string.Empty;
                            if (value.Length > col.Width)
                            {
                                value = value.Substring(0, col.Width);
                            }
                        }

                        #region LR
                        // Same centring as the header cells, but the padding width is computed
                        // inline in the PadLeft calls below.
                        int x = col.Width - value.Length;
                        int l = x / 2;
                        int h = l + value.Length;
                        string ss = string.Format("{0}0,{1}{2}", "{", h, "}");
                        #endregion
                        sb.AppendFormat(ss, value);                        
                        if(j < this.Columns.Count - 1)
                        {
                            sb.Append(curGraphChars[GraphIndex.ISep.GetHashCode()]
                                .PadLeft(col.Width + 1 - h));
                        }
                        else
                        {
                            sb.Append(curGraphChars[GraphIndex.IRight.GetHashCode()]
                                .PadLeft(col.Width + 1 - h));
                        }
                        
                    }
                    sb.AppendLine();
                    // The between-rows rule is skipped after the last row, because the bottom
                    // border follows instead.
                    if (i != this.Rows.Count - 1)
                    {
                        sb.Append(
                        curGraphChars[GraphIndex.IBLeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                        for (int j = 0; j < this.Columns.Count; j++)
                        {
                            Column col = this.Columns[j];
                            for (int k = 0; k < col.Width; k++)
                            {
                                sb.Append(curGraphChars[GraphIndex.IBBar.GetHashCode()]);
                            }
                            if (j != this.Columns.Count - 1)
                            {
                                sb.Append(curGraphChars[GraphIndex.IBSep.GetHashCode()]);
                            }
                        }
                        sb.AppendLine(curGraphChars[GraphIndex.IBRight.GetHashCode()]);
                    }                    
                }

                // The bottom border closes the frame whether or not any rows were drawn.
                sb.Append(
                    curGraphChars[GraphIndex.BLeft.GetHashCode()]
                            .PadLeft(this.Indent + 1));
                for (int i = 0; i < this.Columns.Count; i++)
                {
                    Column col = this.Columns[i];
                    for (int j = 0; j < col.Width; j++)
                    {
                        sb.Append(curGraphChars[GraphIndex.BBar.GetHashCode()]);
                    }
                    if (i != this.Columns.Count - 1)
                    {
                        sb.Append(curGraphChars[GraphIndex.BSep.GetHashCode()]);
                    }
                }
                sb.AppendLine(curGraphChars[GraphIndex.BRight.GetHashCode()]);
                #endregion
                return sb.ToString();
            }
            // With no columns, nothing is drawn and the object's type name is returned.
            return base.ToString();
        }
        /// <summary>
        /// To indicate whether to release the current object.
        /// </summary>
        public bool IsDisposed
        {
            get;
            private set;
        }
        /// <summary>
        /// Runs the same cleanup as Dispose, because the flag passed is not consulted.
        /// </summary>
        ~StringGrid()
        {
            this.Dispose(false);
        }
        public void Dispose()
        {            
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Removes and disposes each column one at a time from the front, then clears Rows without
        /// disposing the rows. IsDisposed makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool diposing)
        {
            if (!this.IsDisposed)
            {
                while (this.Columns.Count > 0)
                {
                    Column col = this.Columns[0];
                    this.Columns.Remove(col);
                    col.Dispose(); col = null;                    
                }
                this.Rows.Clear();
                this.IsDisposed = true;
            }
        }
        /// <summary>
        /// Header definition for one column, plus layout values that StringGrid.ToString fills in.
        /// </summary>
        public class Column : IDisposable
        {
            /// <summary>
            /// Title words from the latest ToString call, split on spaces.
            /// </summary>
            internal string[] strs;
            /// <summary>
            /// Header lines after wrapping and top padding. After ToString lays out the header, it
            /// holds one entry per drawn header line.
            /// </summary>
            internal List<string> HeaderString;
            public object Title { get; set; }
            /// <summary>
            /// Number of lines the title may wrap into. Values below 1 are raised to 1 when drawn.
            /// </summary>
            public int Height { get; set; }
            /// <summary>
            /// Interior width in characters. A value of 0 or less asks ToString to derive a width
            /// from the header and store it here.
            /// </summary>
            public int Width { get; set; }
            public Column()
            {
                this.Title = string.Empty; this.Height = 1; this.Width = 0;
            }
            public Column(object title)
                : this()
            {
                this.Title = title;
            }
            public Column(object title, int height)
                : this(title)
            {
                this.Height = height;
            }
            public Column(object title, int height, int width)
                : this(title, height)
            {
                this.Width = width;
            }
            /// <summary>
            /// Supplies the header text, falling back to the type name when Title is null.
            /// </summary>
            public override string ToString()
            {
                if(this.Title != null)
                {
                    return this.Title.ToString();
                }
                return base.ToString();
            }
            public bool IsDisposed
            {
                get;
                private set;
            }
            ~Column()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Drops the title. If a disposed column is still in a grid, its header then prints the
            /// type name.
            /// </summary>
            protected virtual void Dispose(bool diposing)
            {
                if (!this.IsDisposed)
                {
                    this.Title = null;
                    this.IsDisposed = true;
                }
            }
        }
        /// <summary>
        /// One table line of cell values, matched to columns by index.
        /// </summary>
        public class Row : IDisposable
        {
            public object[] Values;
            public Row(params object[] values)
            {
                // Keeps the array it is given. Values are converted with ToString only when the
                // grid is drawn.
                this.Values = values;
            }
            public bool IsDisposed
            {
                get;
                private set;
            }
            ~Row()
            {
                this.Dispose(false);
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Clears Values. StringGrid.Dispose does not call this; it only clears its own Rows
            /// list.
            /// </summary>
            protected virtual void Dispose(bool diposing)
            {
                if (!this.IsDisposed)
                {
                    this.Values = null;
                    this.IsDisposed = true;
                }
            }
        }
    }
}
