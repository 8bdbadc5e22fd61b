/*
 * Describes a grid layout of telemetry cells. A TelemetryPanel stores row and column counts,
 * per-row weights, per-row column widths and a cell map, and TelemetryPanelGroup keeps a list of
 * panels built with shared default sizes. Each property setter raises a change notification only
 * when the value differs. The element setters notify by property name, because writing into an
 * array never passes through a setter. To reshape a panel, set RowCount and ColumnCount first and
 * then call Resize, which reallocates the arrays and refills the cells column by column.
 */
using PritaRen.Core.Config;
using PritaRen.Core.Models;
using PritaRen.Core.Telemetry.Plugins;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PritaRen.Core.Telemetry.Configuration
{
    public partial class TelemetryPanel<DataType> : PropertyChangedRepeater, ICloneable
        where DataType : ICloneable
    {
        int _id;
        public int ID
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id == value) return;
                _id = value;
                NotifyPropertyChanged();
            }
        }

        string _name;
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // string.Equals treats two nulls as equal, so assigning null to a null name raises
                // nothing.
                if (string.Equals(_name, value)) return;
                _name = value;
                NotifyPropertyChanged();
            }
        }


        int _rowCount;
        public int RowCount
        {
            get
            {
                return _rowCount;
            }
            set
            {
                if (_rowCount == value) return;
                _rowCount = value;
                NotifyPropertyChanged();
            }
        }

        int _colCount;
        public int ColumnCount
        {
            get { return _colCount; }
            set
            {
                if (_colCount == value) return;
                _colCount = value;
                NotifyPropertyChanged();
            }
        }

        float[] _rowWeights;
        public float[] RowWeightList
        {
            get
            {
                return _rowWeights;
            }
            set
            {
                // This is a reference comparison: assigning the same array instance is ignored
                // even if its contents changed, so element edits go through SetRowWeight to be
                // reported.
                if (_rowWeights == value)
                    return;
                _rowWeights = value;
                NotifyPropertyChanged();
            }
        }
        float[,] _colWeights;
        /// <summary>
        /// Indexed [row, column], so each row can divide its width differently.
        /// </summary>
        public float[,] ColWidthArray
        {
            get
            {
                return _colWeights;
            }
            set
            {
                if (_colWeights == value)
                    return;
                _colWeights = value;
                NotifyPropertyChanged();
            }
        }
        DataType[,] _cellMapArray;
        public DataType[,] CellMapArray
        {
            get
            {
                return _cellMapArray;
            }
            set
            {
                if (_cellMapArray == value)
                    return;
                _cellMapArray = value;
                NotifyPropertyChanged();
            }
        }


        bool _enabled;
        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                NotifyPropertyChanged();
            }
        }


        public TelemetryPanel(int rows, int cols)
        {
            // _enabled starts false, so this raises one notification. The counts must be set
            // before PrepareArrays, because it sizes every array from them.
            Enabled = true;
            RowCount = rows;
            ColumnCount = cols;
            PrepareArrays();
        }

        public float RowWeight(int row)
        {
            return RowWeightList[row];
        }
        public void SetRowWeight(int row, float value)
        {
            this.RowWeightList[row] = value;
            // The array reference is unchanged, so the setter's equality check would suppress the
            // notification; the property name is passed explicitly instead.
            NotifyPropertyChanged("RowWeightList");
        }

        public float ColWidth(int row, int col)
        {
            return ColWidthArray[row, col];
        }

        public void SetColWidth(int row, int col, float value)
        {
            ColWidthArray[row, col] = value;
            PrintArray("SetColWidth", ColWidthArray);
            NotifyPropertyChanged("ColWidthArray");
        }

        private void PrintArray(string tag, float[,] arr)
        {
            int rows = arr.GetLength(0);
            int cols = arr.GetLength(1);
            // Logs the dimensions and then the whole array as indented JSON, on every width change
            // and every reallocation.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(arr, Newtonsoft.Json.Formatting.Indented);
            SollazaLogger.WriteLine($"({tag}): {rows}x{cols}");
            SollazaLogger.WriteLine($"{json}");
        }
        public DataType CellMap(int row, int col)
        {
            return this.CellMapArray[row, col];
        }

        public void SetCellMap(int row, int col, DataType cell)
        {
            this.CellMapArray[row, col] = cell;
            NotifyPropertyChanged("CellMapArray");
        }

        void PrepareArrays()
        {
            // Replaces all three arrays, so weights, widths and cells set earlier are discarded.
            // Each assignment raises its property's notification before the values are filled.
            RowWeightList = new float[RowCount];
            ColWidthArray = new float[RowCount, ColumnCount];
            CellMapArray = new DataType[RowCount, ColumnCount];


            // The defaults split space evenly: 3 rows give each row weight 1/3 (about 0.333), and
            // 4 columns give each cell width 0.25. With zero rows the loops do nothing.
            for (int r = 0; r < RowCount; r++)
            {
                RowWeightList[r] = 1f / RowCount;
                for (int c = 0; c < ColumnCount; c++)
                {
                    ColWidthArray[r, c] = 1f / ColumnCount;
                }
            }
            PrintArray("PrepareArrays", ColWidthArray);
        }

        public void Resize()
        {
            // The old dimensions come from the existing cell array rather than the counts, because
            // the counts may already hold the new size.
            int rowCount = CellMapArray.GetLength(0);
            int colCount = CellMapArray.GetLength(1);

            Queue<DataType> cells = new Queue<DataType>();
            // Flattens column-major: a 2x2 grid [a b; c d] queues a, c, b, d.
            for (int c = 0; c < colCount; c++)
            {
                for (int r = 0; r < rowCount; r++)
                {
                    cells.Enqueue(CellMapArray[r, c]);
                }
            }
            // Cells are refilled into the new size in the same order, so resizing that grid to 1x3
            // gives a, c, b and drops d. A larger grid leaves its trailing cells at
            // default(DataType).
            AssignModels(cells);
        }

        public void SetItems(DataType[] items)
        {
            // Items fill column by column from the top-left. Items beyond RowCount times
            // ColumnCount are left in the queue and ignored.
            AssignModels(new Queue<DataType>(items));
        }

        void AssignModels(Queue<DataType> models)
        {
            PrepareArrays();

            for (int c = 0; c < ColumnCount; c++)
            {
                for (int r = 0; r < RowCount; r++)
                {
                    // When the queue runs out early, the remaining cells keep the default values
                    // from PrepareArrays.
                    if (models.Count > 0)
                    {
                        CellMapArray[r, c] = models.Dequeue();
                    }
                }
            }
        }
    }

    public class TelemetryPanelGroup<DataType> : ICloneable
        where DataType : ICloneable
    {
        public List<TelemetryPanel<DataType>> Panels;
        public readonly int DefaultRowCount;
        public readonly int DefaultColumnCount;

        public TelemetryPanelGroup(int defaultRows, int defaultCols)
        {
            Panels = new List<TelemetryPanel<DataType>>();
            DefaultRowCount = defaultRows;
            DefaultColumnCount = defaultCols;
        }
        /// <summary>
        /// Returns a fresh panel with the group defaults without adding it to Panels.
        /// </summary>
        public TelemetryPanel<DataType> CreatePanel()
        {
            return new TelemetryPanel<DataType>(DefaultRowCount, DefaultColumnCount);
        }

        public void Add()
        {
            Panels.Add(new TelemetryPanel<DataType>(DefaultRowCount, DefaultColumnCount));
        }
        public void Add(DataType[] items, string name = "")
        {
            var screen = new TelemetryPanel<DataType>(DefaultRowCount, DefaultColumnCount);
            screen.SetItems(items);
            screen.Name = name;
            Panels.Add(screen);
        }

        public object Clone()
        {
            // The copy keeps the same defaults, and each panel is duplicated through its own Clone
            // instead of being shared.
            TelemetryPanelGroup<DataType>
                clone = new TelemetryPanelGroup<DataType>(DefaultRowCount, DefaultColumnCount);

            for (int i = 0; i < Panels.Count; i++)
            {
                clone.Panels.Add((TelemetryPanel<DataType>)Panels[i].Clone());
            }
            return clone;
        }
        public void Delete(int which)
        {
            // An index past the end is ignored instead of throwing.
            if (which >= Panels.Count) return;
            Panels.RemoveAt(which);
        }

    }


}
