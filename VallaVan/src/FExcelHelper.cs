/*
 * Reads the worksheet at index 1 of an Excel workbook through EPPlus into SheetRow dictionaries,
 * keyed by the header text of row 1 lower-cased with spaces removed. While reading, it records
 * struck-through cells in columns 4 and 6 and non-numeric values in column 6. Rows with such a
 * value get a solid fill, and the package is then saved back to its file. ExcelRow turns the rows
 * into plain dictionaries, sets "childper" to 0 on struck rows, and lists the Excel row numbers
 * that were flagged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using OfficeOpenXml;
using OfficeOpenXml.Style;

namespace VallaVan
{
    /// <summary>
    /// 操作Excel
    /// </summary>
    public class FExcel
    {
        /// <summary>
        /// Opened on the file path in the constructor; GetExcelRow saves through it, so reading
        /// writes the highlight fills back into the same file.
        /// </summary>
        private ExcelPackage ExPackage { get; set; }
        public FExcel(string filepath)
        {
            ExPackage = new ExcelPackage(new FileInfo(filepath));
        }
        public string CheckSheet()
        {
            ExcelWorksheet worksheet = ExPackage.Workbook.Worksheets[1];
            //Excel的列数、行数
            ExcelCellAddress end = worksheet.Dimension.End;
            return $"行数：{end.Row} 列数：{end.Column}";
        }
        /// <summary>
        /// A columns value of 0 reads every column the sheet's used range spans. Any exception is
        /// shown in a message box and null is returned, so callers must check for null.
        /// </summary>
        public ExcelRow GetLRows(int columns, Dictionary<string, object> dt = null)
        {
            try
            {
                ExcelWorksheet worksheet = ExPackage.Workbook.Worksheets[1];
                int cols = columns == 0 ? worksheet.Dimension.Columns : columns;//列数
                var headstr = GetColumnsStrArr(worksheet, cols);

                ExcelRow rows = GetExcelRow(worksheet, headstr, cols);
                return rows;
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
                return null;
            }
        }
        /// <summary>
        /// 获取表头字段名:title
        /// </summary>
        /// <param name="worksheet">sheet</param>
        /// <param name="cols">列</param>
        /// <returns></returns>
        public string[] GetColumnsStrArr(ExcelWorksheet sheet, int cols)
        {
            string[] s = new string[cols];
            for (int j = 1; j < cols + 1; j++)
            {
                // Header keys are normalised, so for example "Child Per" becomes "childper", the
                // key ExcelRow.GetRows looks for.
                s[j - 1] = sheet.Cells[1, j].Text.ToLower().Replace(" ", "");
            }
            return s;
        }
        /// <summary>
        /// A key that already exists in source makes Add throw part-way, leaving source partly
        /// extended.
        /// </summary>
        public void AddDicRows(Dictionary<string, object> source, Dictionary<string, object> addrow)
        {
            foreach (var kv in addrow)
            {
                source.Add(kv.Key, kv.Value);
            }
        }
        /// <summary>
        /// 获取Excel工作簿数据，从第二行读取，
        /// 不自动删除反白行字段 bool值
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="headstr"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public ExcelRow GetExcelRow(ExcelWorksheet worksheet, string[] headstr, int cols)
        {
            ExcelRow row = new ExcelRow();
            // Row 1 is the header, so data starts at row 2 and runs to the last used row.
            for (int i = 2; i <= worksheet.Dimension.End.Row; i++)
            {
                SheetRow r = GetSheetRow(worksheet, headstr, i, cols);
                row.SRows.Add(r);
            }
            // Saving keeps the fill colours that GetSheetRow applied.
            ExPackage.Save();
            return row;
        }
        /// <summary>
        /// 获取一行
        /// </summary>
        /// <param name="sheet"></param>
        /// <param name="headstr"></param>
        /// <param name="numberrow"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public SheetRow GetSheetRow(ExcelWorksheet sheet, string[] headstr, int numberrow, int cols)
        {
            SheetRow sr = new SheetRow();
            for (int j = 1; j < cols + 1; j++)
            {
                ExcelRange r = sheet.Cells[numberrow, j];
                // Two headers that normalise to the same text make Add throw; GetLRows catches
                // that and returns null.
                sr.row.Add(headstr[j-1], r.Text);
                
                //反白行判断
                if (r.Style.Font.Strike)
                {
                    // Strike-through is recorded only for columns 4 and 6, keyed by column number.
                    if (j == 4 || j == 6)//父项和数量
                    {
                        sr.strikeindex.Add(j, true);
                    }
                }
                // An empty cell in column 6 also fails TryParse and gets flagged.
                if (j == 6 && !double.TryParse(r.Text, out double x))//检测物料数额有无非数字字符
                {
                    // Fills columns 1 through cols-2 of that row, for example A to F when cols is
                    // 8.
                    var cr = sheet.Cells[numberrow, 1, numberrow, cols - 2];
                    cr.Style.Fill.PatternType = ExcelFillStyle.Solid;
                    cr.Style.Fill.BackgroundColor.SetColor(Color.Goldenrod);
                    // Keyed by the Excel row number, which CheckChildPer reports.
                    sr.qtyischar.Add(numberrow, true);
                }
            }
            return sr;
        }
    }
    public class SheetRow
    {
        public Dictionary<string, object> row { get; set; }
        public Dictionary<int, bool> strikeindex { get; set; }
        public Dictionary<int, bool> qtyischar { get; set; }
        public SheetRow()
        {
            row = new Dictionary<string, object>();
            strikeindex = new Dictionary<int, bool>();
            qtyischar = new Dictionary<int, bool>();
        }
    }
    public class ExcelRow
    {
        public List<SheetRow> SRows { get; set; }
        public ExcelRow()
        {
            SRows = new List<SheetRow>();
        }
        public List<Dictionary<string,object>> GetRows()
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            foreach(var x in SRows)
            {
                // A strike in column 4 or 6 sets childper to 0 in the row's own dictionary, so the
                // SheetRow keeps that 0 afterwards.
                if (x.strikeindex.Count > 0&& x.row.ContainsKey("childper"))//有值说明有反白行
                {
                    x.row["childper"] = 0;//范行子项的比重设置为0
                }
                rows.Add(x.row);
            }
            return rows;
        }
        public string CheckChildPer()
        {
            string str = "";
            foreach (var x in SRows)
            {
                if (x.qtyischar.Count>0)
                {
                    foreach(var x1 in x.qtyischar)
                    {
                        // One line per flagged row; an empty result means no quantity was flagged.
                        str += $"excel行: {x1.Key} 数量值异常\n";
                    }
                }
            }
            return str;
        }
    }
}
