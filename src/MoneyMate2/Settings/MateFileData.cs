/*
 * Reads a binary save file into three collections: dated entries in DayItem, category names in
 * CategoryLists and memo templates in MemoList. TryLoadMateFileAsync reads the whole file into
 * memory. TryLoadMateFileBuffer checks the signature and the version byte at offset 4, then passes
 * the buffer to the v1 or v2 parser. Entries refer to categories and memos by index, so those
 * lists must be filled before the entries are read. Loading appends to the collections without
 * clearing them, and anything added before a failure stays.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using MoneyMate2.Settings.MateFileCommon;
using System.IO;

namespace MoneyMate2.Settings
{
    public class MateFileData
    {
        #region

        /// <summary>
        /// The byte at offset 4 that decides which parser reads the file.
        /// </summary>
        private enum MateVersion : byte
        {
            Unknown = 0x00,
            Mate_v1 = 0x01,
            Mate_v2 = 0x02
        }

        /// <summary>
        /// Tag byte at the start of each v2 section. The section parser checks it again.
        /// </summary>
        private enum MateContentType : byte
        {
            Unknown = 0x00,
            Category = 0x01,
            DefinedMemo = 0x02,
            InputtedData = 0x03
        }

        private const string defaultFileName = "MoneyMateSaveData.mate";
        private const string defaultBackupFileName = "MoneyMateSaveDataBackup.mate";

        /// <summary>
        /// Four signature bytes that every file must start with; each loader compares them one by
        /// one.
        /// </summary>
        private readonly byte[] mAtE = { 0x6D, 0x41, 0x74, 0x45 };

        #endregion

        #region

        /// <summary>
        /// The loaders only append here and never clear the list, so loading twice adds every entry
        /// twice.
        /// </summary>
        private ObservableCollection<DayItemInfoNotify> _DayItem = new ObservableCollection<DayItemInfoNotify>();
        public ObservableCollection<DayItemInfoNotify> DayItem
        {
            get { return _DayItem; }
            private set { _DayItem = value; }
        }

        private CategoryCollection _CategoryLists = new CategoryCollection();
        public CategoryCollection CategoryLists
        {
            get { return _CategoryLists; }
            private set { _CategoryLists = value; }
        }

        private MemoCollection _MemoList = new MemoCollection();
        public MemoCollection MemoList
        {
            get { return _MemoList; }
            private set { _MemoList = value; }
        }

        #endregion

        #region 機能 - .mateファイルを読み込む

        /// <summary>
        /// Parses a v1 file with a cursor that always points at the last byte read, so every read
        /// is a pre-increment. After the signature and version come, in order: one byte passed
        /// over, a category size and category text, one byte passed over, a memo size and memo
        /// text, one byte passed over, then the year, month and entry tree. Any exception,
        /// including the version check and reads past the end of the buffer, becomes UnknownError.
        /// </summary>
        private MateFileLoadInfoType TryLoadMateFileBufferVersion1(byte[] mateFileBuffer)
        {
            try
            {
                // mateファイルのバッファを作る。
                byte[] mateFileBufferstock = mateFileBuffer;

                // 全体のバイト数が何バイト以下ならmateファイルではないか。
                if (mateFileBufferstock.Length < 15)
                {
                    return MateFileLoadInfoType.NotMateFile;
                }

                // mateファイルのバイト数をカウントする。
                int mateFileBufferCut = 0;

                // mateファイルか確認する。
                if (!(
                    (mateFileBufferstock[0] == mAtE[0])
                    & (mateFileBufferstock[1] == mAtE[1])
                    & (mateFileBufferstock[2] == mAtE[2])
                    & (mateFileBufferstock[3] == mAtE[3])
                    ))
                {
                    return MateFileLoadInfoType.NotMateFile;
                }
                // The cursor now rests on the last signature byte, so the next pre-increment reads
                // the version at offset 4.
                mateFileBufferCut = 3;

                // mateファイルのバージョンが異なればエラー。
                if (mateFileBufferstock[++mateFileBufferCut] != (byte)MateVersion.Mate_v1)
                {
                    throw new NotSupportedException("このメソッドは mate v1 のみに対応しています。");
                }

                // カテゴリデータのバイト数をカウントする。
                ++mateFileBufferCut;
                // Only three size bytes are copied and the fourth stays zero, so on a
                // little-endian machine sizes up to 16777215 bytes can be read.
                byte[] byteBuffer = new byte[4];
                for (int i = 0; i < 3; ++i)
                {
                    byteBuffer[i] = mateFileBufferstock[++mateFileBufferCut];
                }
                int mateFileBufferCategorySize = BitConverter.ToInt32(byteBuffer, 0);

                // カテゴリデータ部のバイト配列を作る。
                byteBuffer = new byte[mateFileBufferCategorySize];
                for (int i = 0; i < mateFileBufferCategorySize; ++i)
                {
                    byteBuffer[i] = mateFileBufferstock[++mateFileBufferCut];
                }

                // カテゴリを追加する。
                string[] categorylists = Encoding.Unicode.GetString(byteBuffer, 0, mateFileBufferCategorySize).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string categoryNamev1 in categorylists)
                {
                    // Splitting on CRLF with empty lines dropped leaves every line at least one
                    // character long. A leading tab marks an income category, and every tab is
                    // then removed; other lines are expense categories. A line's position in its
                    // list is the index that entries use later.
                    if (categoryNamev1.Substring(0, 1) == "\t")
                    {
                        _CategoryLists.Income.Add(new CategoryCollectionItem(categoryNamev1.Replace("\t", "")));
                    }
                    else
                    {
                        _CategoryLists.Expense.Add(new CategoryCollectionItem(categoryNamev1));
                    }
                }

                // 定型文データのバイト数をカウントする。
                ++mateFileBufferCut;
                byteBuffer = new byte[4];
                for (int i = 0; i < 3; ++i)
                {
                    byteBuffer[i] = mateFileBufferstock[++mateFileBufferCut];
                }
                int mateFileBufferTextFormSize = BitConverter.ToInt32(byteBuffer, 0);

                // 定型文データ部のバイト配列を作る。
                byteBuffer = new byte[mateFileBufferTextFormSize];
                for (int i = 0; i < mateFileBufferTextFormSize; ++i)
                {
                    byteBuffer[i] = mateFileBufferstock[++mateFileBufferCut];
                }

                // 定型文を追加する。
                string[] textlists = Encoding.Unicode.GetString(byteBuffer, 0, mateFileBufferTextFormSize).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string textForm in textlists)
                {
                    // Templates are passed to MemoList.Add in file order, because entries refer to
                    // them by index.
                    _MemoList.Add(textForm);
                }

                // 金額データのバイト数をカウントする。
                ++mateFileBufferCut;

                int year;
                int yearCount;
                int month;
                int monthCount;
                int day;
                bool isExpense;
                string amount;
                int textBufferLength;
                int categoryIndex;
                string category;
                int memoIndex;
                string memo;
                DayItemInfoNotify dayItem;

                // 年分カウントする
                yearCount = mateFileBufferstock[++mateFileBufferCut];
                // Years, months and entries are nested. There is a one-byte year count, then per
                // year a byte offset from 1900 and a one-byte month count, then per month a month
                // byte, a three-byte entry count and the entries.
                for (int yi = 0; yi < yearCount; ++yi)
                {
                    // 年
                    year = mateFileBufferstock[++mateFileBufferCut] + 1900;

                    // 月分カウントする
                    monthCount = mateFileBufferstock[++mateFileBufferCut];
                    for (int mi = 0; mi < monthCount; ++mi)
                    {
                        // 月
                        month = mateFileBufferstock[++mateFileBufferCut];

                        // 月毎データの件数
                        byteBuffer = new byte[4];
                        for (int i = 0; i < 3; ++i)
                        {
                            byteBuffer[i] = mateFileBufferstock[++mateFileBufferCut];
                        }
                        int dayInfoSize = BitConverter.ToInt32(byteBuffer, 0);

                        // データ毎
                        for (int i = 0; i < dayInfoSize; ++i)
                        {
                            // データ毎のサイズ
                            byteBuffer = new byte[4];
                            for (int j = 0; j < 3; ++j)
                            {
                                byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                            }
                            int dayInfoDataSize = BitConverter.ToInt32(byteBuffer, 0);
                            // The record end is measured from the cursor on the last size byte, so
                            // the size counts only the bytes after the size field. The inline memo
                            // text later runs up to this end.
                            int dayInfoBufferCutMax = mateFileBufferCut + dayInfoDataSize;

                            // 項目毎
                            byte dayInfoIndexByte = mateFileBufferstock[++mateFileBufferCut];

                            // The flag byte packs the day into its top five bits, the kind into
                            // bit 2 (clear means expense) and the amount form into its low two
                            // bits. Example: 0x51 gives day 10, an expense, and a UInt32 amount.
                            day = dayInfoIndexByte >> 3;

                            isExpense = false;
                            if ((dayInfoIndexByte & 0x04) == 0x00)
                            {
                                isExpense = true;
                            }

                            // 金額を取得する
                            int byteNum = (dayInfoIndexByte & 0x03);
                            // The low two bits choose how the amount is stored: 0 is UInt16, 1 is
                            // UInt32, 2 is UInt64, and 3 is a one-byte length followed by UTF-16
                            // text. The text form is parsed later by decimal.Parse using the
                            // invariant culture, so a dot is the decimal point on every machine.
                            switch (byteNum)
                            {
                                case 0x00:
                                    byteBuffer = new byte[2];
                                    for (int j = 0; j < 2; ++j)
                                    {
                                        byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                    }
                                    amount = BitConverter.ToUInt16(byteBuffer, 0).ToString();
                                    break;
                                case 0x01:
                                    byteBuffer = new byte[4];
                                    for (int j = 0; j < 4; ++j)
                                    {
                                        byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                    }
                                    amount = BitConverter.ToUInt32(byteBuffer, 0).ToString();
                                    break;
                                case 0x02:
                                    byteBuffer = new byte[8];
                                    for (int j = 0; j < 8; ++j)
                                    {
                                        byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                    }
                                    amount = BitConverter.ToUInt64(byteBuffer, 0).ToString();
                                    break;
                                case 0x03:
                                    // The length byte counts bytes of UTF-16 text, so a
                                    // ten-character amount has length 20.
                                    textBufferLength = mateFileBufferstock[++mateFileBufferCut];

                                    byteBuffer = new byte[textBufferLength];
                                    for (int j = 0; j < textBufferLength; ++j)
                                    {
                                        byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                    }
                                    amount = Encoding.Unicode.GetString(byteBuffer, 0, textBufferLength);
                                    break;
                                default:
                                    throw new Exception("金額の取得に失敗しました");
                            }

                            // カテゴリを取得する
                            categoryIndex = mateFileBufferstock[++mateFileBufferCut];
                            // When the high bit is set, the category is written inline: the low
                            // seven bits give its byte length, up to 127, and the name is
                            // registered as undefined. Otherwise the byte is an index into the
                            // defined list of that kind, and an index past the end throws, ending
                            // the load as UnknownError.
                            if ((categoryIndex & 0x80) != 0x00)
                            {
                                textBufferLength = categoryIndex & 0x7F;

                                byteBuffer = new byte[textBufferLength];
                                for (int j = 0; j < textBufferLength; ++j)
                                {
                                    byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                }
                                category = Encoding.Unicode.GetString(byteBuffer, 0, textBufferLength);

                                CategoryLists.AddUndefinedCategoryName(isExpense, category);
                            }
                            else
                            {
                                if (isExpense)
                                {
                                    category = _CategoryLists.Expense[categoryIndex].Name;
                                }
                                else
                                {
                                    category = _CategoryLists.Income[categoryIndex].Name;
                                }
                            }

                            // メモを取得する
                            memoIndex = mateFileBufferstock[++mateFileBufferCut];
                            // A memo byte below 0x80 is an index into MemoList. Otherwise the memo
                            // is the rest of the record as UTF-16 text. Example: if the last size
                            // byte is at p and the size is 21 with a UInt16 amount and an indexed
                            // category, the memo byte is at p+5 and 16 bytes remain, which is
                            // eight characters.
                            if (memoIndex < 0x80)
                            {
                                memo = _MemoList[memoIndex].Name;
                            }
                            else
                            {
                                int memoLength = dayInfoBufferCutMax - mateFileBufferCut;

                                byteBuffer = new byte[memoLength];
                                for (int j = 0; j < memoLength; ++j)
                                {
                                    byteBuffer[j] = mateFileBufferstock[++mateFileBufferCut];
                                }
                                memo = Encoding.Unicode.GetString(byteBuffer, 0, memoLength);
                            }

                            // データを挿入する
                            dayItem = new DayItemInfoNotify();

                            dayItem.Year = year;
                            dayItem.Month = month;
                            dayItem.Day = day;
                            dayItem.IsExpense = isExpense;
                            dayItem.Category = category;
                            dayItem.Amount = decimal.Parse(amount, CultureInfo.InvariantCulture);
                            dayItem.Memo = memo;

                            _DayItem.Add(dayItem);
                        }
                    }
                }
            }
            catch
            {
                // Every failure maps to UnknownError, and entries and names added before the
                // failure are kept.
                return MateFileLoadInfoType.UnknownError;
            }

            return MateFileLoadInfoType.Correct;
        }

        /// <summary>
        /// Parses a v2 category section: a tag byte, a four-byte size, a one-byte group count, then
        /// for each group a CategoryType byte, a four-byte text length and UTF-16 names separated
        /// by CRLF. The cursor starts at -1 and always points at the last byte consumed.
        /// </summary>
        private void LoadCategoryBuffer(byte[] categoryBuffer)
        {
            byte[] categoryBufferStock = categoryBuffer;
            int categoryBufferCut = -1;

            // カテゴリバイナリファイルか。
            if (categoryBufferStock[++categoryBufferCut] != (byte)MateContentType.Category)
            {
                throw new NotSupportedException("このメソッドは定義済み費目のみに対応しています。");
            }

            // コンテンツデータのバイト数を取得する。
            int categoryBufferSize = BitConverter.ToInt32(categoryBufferStock, ++categoryBufferCut);
            // ToInt32 reads the four bytes after the tag, and adding 3 leaves the cursor on the
            // last of them. The same step follows every four-byte field in these section parsers.
            categoryBufferCut += 3;
            // A zero size means no groups follow, so nothing after the size field is read.
            if (categoryBufferSize == 0)
            {
                return;
            }

            // 支出項目数・収入項目数をカウントする。
            byte categoryContentCount = categoryBufferStock[++categoryBufferCut];
            for (int i = 0; i < categoryContentCount; ++i)
            {
                // カテゴリ種類を取得する。
                CategoryType categoryContentType = (CategoryType)categoryBufferStock[++categoryBufferCut];

                // 項目内のバイト数をカウントする。
                int categoryBytesCount = BitConverter.ToInt32(categoryBufferStock, ++categoryBufferCut);
                categoryBufferCut += 3;

                // 項目を取得する。
                string categoryStr = Encoding.Unicode.GetString(categoryBufferStock, ++categoryBufferCut, categoryBytesCount);
                // GetString started one byte past the cursor, so stepping back one and adding the
                // length leaves the cursor on the last text byte. Example: with the cursor at c
                // and 12 text bytes, it ends at c+12.
                --categoryBufferCut;
                categoryBufferCut += categoryBytesCount;
                List<string> categoryList = new List<string>();
                foreach (string str in categoryStr.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    categoryList.Add(str);
                }

                // 項目を追加する。
                foreach (string category in categoryList)
                {
                    // Names are added in file order, which fixes the indices that entry records
                    // use, and duplicates are not checked here.
                    _CategoryLists.Add(categoryContentType, category);
                }
            }
        }

        /// <summary>
        /// Parses a v2 memo section: a tag, a four-byte size, then that many bytes of UTF-16
        /// templates separated by CRLF, passed to MemoList.Add in file order.
        /// </summary>
        private void LoadDefinedMemoBuffer(byte[] definedMemoBuffer)
        {
            byte[] definedMemoBufferStock = definedMemoBuffer;
            int definedMemoBufferCut = -1;

            // メモ定型文バイナリファイルか。
            if (definedMemoBufferStock[++definedMemoBufferCut] != (byte)MateContentType.DefinedMemo)
            {
                throw new NotSupportedException("このメソッドは定義済みメモ定型文データのみに対応しています。");
            }

            // コンテンツデータのバイト数を取得する。
            int definedMemoBufferSize = BitConverter.ToInt32(definedMemoBufferStock, ++definedMemoBufferCut);
            definedMemoBufferCut += 3;

            // メモ定型文を取得する
            string[] memoForm = Encoding.Unicode.GetString(definedMemoBufferStock, ++definedMemoBufferCut, definedMemoBufferSize).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string memo in memoForm)
            {
                _MemoList.Add(memo);
            }
        }

        /// <summary>
        /// Uses the same year and month nesting as v1, but counts and record sizes take four bytes
        /// and amounts are always an eight-byte double. An undefined category is an index into the
        /// undefined list rather than inline text, so the category section must be loaded before
        /// this one.
        /// </summary>
        private void LoadInputtedDataBuffer(byte[] inputtedBuffer)
        {
            byte[] inputtedDataBufferStock = inputtedBuffer;
            int inputtedDataBufferCut = -1;

            // 登録データバイナリファイルか。
            if (inputtedDataBufferStock[++inputtedDataBufferCut] != (byte)MateContentType.InputtedData)
            {
                throw new NotSupportedException("このメソッドは登録データのみに対応しています。");
            }

            // コンテンツデータのバイト数を取得する。
            BitConverter.ToInt32(inputtedDataBufferStock, ++inputtedDataBufferCut);
            // The section size is read only to step past it; the nested counts decide how much is
            // parsed.
            inputtedDataBufferCut += 3;

            int yearCount = inputtedDataBufferStock[++inputtedDataBufferCut];
            for (int yi = 0; yi < yearCount; ++yi)
            {
                int year = inputtedDataBufferStock[++inputtedDataBufferCut] + 1900;

                int monthCount = inputtedDataBufferStock[++inputtedDataBufferCut];
                for (int mi = 0; mi < monthCount; ++mi)
                {
                    int month = inputtedDataBufferStock[++inputtedDataBufferCut];

                    int inputtedDataCount = BitConverter.ToInt32(inputtedDataBufferStock, ++inputtedDataBufferCut);
                    inputtedDataBufferCut += 3;
                    for (int dci = 0; dci < inputtedDataCount; ++dci)
                    {
                        // データ毎のサイズ
                        int inputtedDataLength = BitConverter.ToInt32(inputtedDataBufferStock, ++inputtedDataBufferCut);
                        inputtedDataBufferCut += 3;

                        int inputtedDataBufferCutMax = inputtedDataBufferCut + inputtedDataLength;

                        // 始め1バイトで、日と収支の別がわかる
                        byte inputtedDataIndexByte = inputtedDataBufferStock[++inputtedDataBufferCut];
                        // The flag byte packs the day and kind as in v1, but its low two bits are
                        // not used here.
                        int day = inputtedDataIndexByte >> 3;
                        bool isExpense = (inputtedDataIndexByte & 0x04) == 0x00;

                        // 金額
                        double doubleAmount = BitConverter.ToDouble(inputtedDataBufferStock, ++inputtedDataBufferCut);
                        inputtedDataBufferCut += 7;
                        // Convert.ToDecimal throws an OverflowException for NaN, infinities or
                        // values outside decimal's range, which ends the load as UnknownError
                        // through the caller's catch.
                        decimal amount = Convert.ToDecimal(doubleAmount);

                        // カテゴリ
                        int categoryIndex = inputtedDataBufferStock[++inputtedDataBufferCut];
                        string category;
                        if ((categoryIndex & 0x80) == 0x00)
                        {   // 定義済み
                            if (isExpense)
                            {
                                category = _CategoryLists.Expense[categoryIndex].Name;
                            }
                            else
                            {
                                category = _CategoryLists.Income[categoryIndex].Name;
                            }
                        }
                        else
                        {   // 未定義
                            // Clearing the high bit leaves an index from 0 to 127 into the
                            // undefined list of that kind.
                            categoryIndex &= 0x7F;
                            if (isExpense)
                            {
                                category = CategoryLists.UndefinedExpense[categoryIndex].Name;
                            }
                            else
                            {
                                category = CategoryLists.UndefinedIncome[categoryIndex].Name;
                            }
                        }

                        // メモ
                        string memo = "";
                        int memoIndex = inputtedDataBufferStock[++inputtedDataBufferCut];
                        if (memoIndex < 0x80)
                        {
                            memo = _MemoList[memoIndex].Name;
                        }
                        else
                        {
                            // The memo runs to the end of the record. When the memo byte is the
                            // record's last byte, the length is zero and the memo stays empty.
                            int memoLength = inputtedDataBufferCutMax - inputtedDataBufferCut;
                            if (memoLength != 0)
                            {
                                memo = Encoding.Unicode.GetString(inputtedDataBufferStock, inputtedDataBufferCut + 1, memoLength);
                                // Moving the cursor to the record end lines up the next
                                // pre-increment with the next record's size field.
                                inputtedDataBufferCut += memoLength;
                            }
                        }

                        DayItemInfoNotify dayItem = new DayItemInfoNotify();
                        dayItem.Year = year;
                        dayItem.Month = month;
                        dayItem.Day = day;
                        dayItem.IsExpense = isExpense;
                        dayItem.Category = category;
                        dayItem.Amount = amount;
                        dayItem.Memo = memo;

                        _DayItem.Add(dayItem);
                    }
                }
            }
        }

        /// <summary>
        /// Parses a v2 file: the signature, the version byte at offset 4, a section count at offset
        /// 5, then sections made of a tag, a four-byte size and a body. Each section, including its
        /// tag and size, is copied into its own array so the section parsers can start reading at
        /// offset 0.
        /// </summary>
        private MateFileLoadInfoType TryLoadMateFileBufferVersion2(byte[] mateFileBuffer)
        {
            try
            {
                // mateファイルのバッファを作る。
                byte[] mateFileBufferstock = mateFileBuffer;
                int mateFileBufferCut = 0;

                // 全体のバイト数が何バイト以下ならmateファイルではないか。
                if (mateFileBufferstock.Length < 6)
                {
                    return MateFileLoadInfoType.NotMateFile;
                }

                // mateファイルか確認する。
                if (!(
                    (mateFileBufferstock[0] == mAtE[0])
                    & (mateFileBufferstock[1] == mAtE[1])
                    & (mateFileBufferstock[2] == mAtE[2])
                    & (mateFileBufferstock[3] == mAtE[3])
                    ))
                {
                    return MateFileLoadInfoType.NotMateFile;
                }

                // Mateファイルのバージョンカウント
                mateFileBufferCut = 3;
                if (mateFileBufferstock[++mateFileBufferCut] != (byte)MateVersion.Mate_v2)
                {
                    throw new NotSupportedException("このメソッドは mate v2 のみに対応しています。");
                }

                // ContentType数をカウントする
                int contentCount = mateFileBufferstock[++mateFileBufferCut];
                // A file with no sections loads as Correct and adds nothing.
                if (contentCount == 0)
                {
                    return MateFileLoadInfoType.Correct;
                }

                for (int i = 0; i < contentCount; ++i)
                {
                    // コンテンツ毎にmateファイルのバッファを作る。
                    List<byte> mateFileContentBuffer = new List<byte>();

                    byte mateFileContentTag = mateFileBufferstock[++mateFileBufferCut];
                    mateFileContentBuffer.Add(mateFileContentTag);

                    // 取得開始位置
                    int mateFileContentBufferCutMin = mateFileBufferCut + 1;

                    // コンテンツにファイルサイズカウント
                    int mateFileContentSize = BitConverter.ToInt32(mateFileBufferstock, ++mateFileBufferCut);
                    mateFileBufferCut += 3;

                    // コンテンツサイズ分移動
                    mateFileBufferCut += mateFileContentSize;

                    // コンテンツをコンテンツバッファに貯める
                    for (int j = mateFileContentBufferCutMin; j <= mateFileBufferCut; ++j)
                    {
                        mateFileContentBuffer.Add(mateFileBufferstock[j]);
                    }

                    // Sections are handled in file order, and entries are resolved against the
                    // lists as filled so far. An unknown tag stops the load with UnknownError, but
                    // sections already read stay loaded.
                    switch (mateFileContentTag)
                    {
                        case (byte)MateContentType.Category:
                            LoadCategoryBuffer(mateFileContentBuffer.ToArray());
                            break;
                        case (byte)MateContentType.DefinedMemo:
                            LoadDefinedMemoBuffer(mateFileContentBuffer.ToArray());
                            break;
                        case (byte)MateContentType.InputtedData:
                            LoadInputtedDataBuffer(mateFileContentBuffer.ToArray());
                            break;
                        default:
                            return MateFileLoadInfoType.UnknownError;
                    }
                }

            }
            catch
            {
                return MateFileLoadInfoType.UnknownError;
            }

            return MateFileLoadInfoType.Correct;
        }

        /// <summary>
        /// Checks the common header and dispatches on the version byte. An unrecognised version
        /// gives UnknownError rather than NotMateFile. The version parsers repeat the length and
        /// signature checks on the same buffer.
        /// </summary>
        private MateFileLoadInfoType TryLoadMateFileBuffer(byte[] mateFileBuffer)
        {
            try
            {
                // mateファイルのバッファを作る。
                byte[] mateFileBufferstock = mateFileBuffer;
                int mateFileBufferCut = -1;

                // 全体のバイト数が何バイト以下ならmateファイルではないか。
                if (mateFileBufferstock.Length < 6)
                {
                    return MateFileLoadInfoType.NotMateFile;
                }

                // mateファイルか確認する。
                if (!(
                    (mateFileBufferstock[0] == mAtE[0])
                    & (mateFileBufferstock[1] == mAtE[1])
                    & (mateFileBufferstock[2] == mAtE[2])
                    & (mateFileBufferstock[3] == mAtE[3])
                    ))
                {
                    return MateFileLoadInfoType.NotMateFile;
                }

                // バージョン確認
                mateFileBufferCut = 3;
                switch (mateFileBufferstock[++mateFileBufferCut])
                {
                    case (byte)MateVersion.Mate_v1:
                        return TryLoadMateFileBufferVersion1(mateFileBufferstock);

                    case (byte)MateVersion.Mate_v2:
                        return TryLoadMateFileBufferVersion2(mateFileBufferstock);

                    default:
                        return MateFileLoadInfoType.UnknownError;
                }
            }
            catch
            {
                return MateFileLoadInfoType.UnknownError;
            }
        }

        /// <summary>
        /// 任意のmateファイルを読み込む
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public MateFileLoadInfoType TryLoadMateFileAsync(string path)
        {
            // ファイルをすべて読み込む
            byte[] fileBuffer;
            // Opening the file happens outside any try, so an error such as a missing path reaches
            // the caller instead of becoming UnknownError. The read itself is synchronous.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                // The whole file is held in one array, because the parsers index straight into it.
                fileBuffer = new byte[fs.Length];
                fs.Read(fileBuffer, 0, fileBuffer.Length);
            }

            return TryLoadMateFileBuffer(fileBuffer);
        }
        #endregion

    }
}
