/*
 * Turns a loaded file into tab-separated text with a header row and one row per day item, throwing
 * when the load result is anything other than Correct.
 */
using MoneyMate2.Settings;
using MoneyMate2.Settings.MateFileCommon;
using System;
using System.Linq;

namespace MateToText
{
    class MateReader
    {
        public string ReadText(string path)
        {

            MateFileData mateData = new MateFileData();

            MateFileLoadInfoType infoType = mateData.TryLoadMateFileAsync(path);

            // Any other status (not a file of this kind, not found, unknown error) becomes an
            // exception whose message the caller shows.
            if (infoType != MateFileLoadInfoType.Correct) throw new Exception("Mate ファイルを正常に読み込めませんでした。");

            return ExportTabText(mateData);
        }

        private string ExportTabText(MateFileData mateData)
        {
            var delimiter = "\t";

            string headerText = "年" + delimiter + "月" + delimiter + "日" 
                                                        + delimiter + "費目" 
                                                        + delimiter + "金額" 
                                                        + delimiter + "メモ" + "\r\n";
            var array = new string[mateData.DayItem.Count()];

            int i = 0;
            foreach (DayItemInfoNotify item in mateData.DayItem)
            {
                decimal amount = item.Amount;
                // Expenses are negated so income and expense share one signed column; for example,
                // an expense of 1500 is written as -1500.
                if(item.IsExpense == true) amount = amount * -1;

                array[i] = item.Year + delimiter + item.Month + delimiter + item.Day + delimiter
                            + item.Category + delimiter + amount + delimiter + item.Memo + "\r\n";

                i++;
            }

            return headerText + string.Concat(array);
        }
    }
}
