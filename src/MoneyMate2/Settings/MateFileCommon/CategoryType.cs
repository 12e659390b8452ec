namespace MoneyMate2.Settings.MateFileCommon
{
    /// <summary>カテゴリの種別を表します。</summary>
    public enum CategoryType : byte
    {
        /// <summary>不明。</summary>
        Unknown,
        /// <summary>定義済み支出カテゴリ。</summary>
        DefinedExpenseCategory,
        /// <summary>定義済み収入カテゴリ。</summary>
        DefinedIncomeCategory,
        /// <summary>未定義支出カテゴリ (帳簿内で定義されています)。</summary>
        UndefinedExpenseCategory,
        /// <summary>未定義収入カテゴリ (帳簿内で定義されています)。</summary>
        UndefinedIncomeCategory
    }
}
