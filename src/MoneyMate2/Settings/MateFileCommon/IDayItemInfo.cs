using System.ComponentModel;

namespace MoneyMate2.Settings.MateFileCommon
{
    /// <summary>支出もしくは収入の情報を表すインターフェイスです。</summary>
    public interface IDayItemInfo
    {
        /// <summary>対象年を取得または設定します。</summary>
        int Year { set; get; }
        /// <summary>対象月を取得または設定します。</summary>
        int Month { set; get; }
        /// <summary>対象日を取得または設定します。</summary>
        int Day { set; get; }
        /// <summary>対象情報が支出であるか否かを取得または設定します。</summary>
        bool IsExpense { set; get; }
        /// <summary>カテゴリ名を取得または設定します。</summary>
        string Category { set; get; }
        /// <summary>金額を取得または設定します。</summary>
        decimal Amount { set; get; }
        /// <summary>メモを取得または設定します。</summary>
        string Memo { set; get; }
    }
}
