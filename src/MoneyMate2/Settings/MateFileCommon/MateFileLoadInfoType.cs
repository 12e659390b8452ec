namespace MoneyMate2.Settings.MateFileCommon
{
    /// <summary>MoneyMate2 ファイルの読み込み結果を表します。</summary>
    public enum MateFileLoadInfoType : int
    {
        /// <summary>最後の MoneyMate2 ファイルの読み込みは正常に完了しました。</summary>
        Correct,
        /// <summary>MoneyMate2 ファイルではありません。</summary>
        NotMateFile,
        /// <summary>ファイルが見つかりませんでした。</summary>
        NotFound,
        /// <summary>読み込み中になんらかのエラーが発生しました。</summary>
        UnknownError
    }
}
