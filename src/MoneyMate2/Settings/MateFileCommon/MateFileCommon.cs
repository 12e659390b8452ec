/*
 * Keeps category names for income and expense entries in four observable lists: defined expense
 * names, defined income names, and for each kind the undefined names that were looked up or loaded
 * but are missing from the defined list. CheckDefined and GetCategoryIndex first register an
 * unknown name in the matching undefined list, so even a query changes state.
 * CleanCategoryCollection tidies the lists in a fixed order: it drops blank names, merges
 * duplicates, then removes undefined names that have become defined. CategoryCollectionItem
 * carries a name and a check flag, DayItemInfoNotify holds one dated entry, and both raise
 * PropertyChanged on every property set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MoneyMate2.Settings.MateFileCommon
{
    public class CategoryCollection
    {
        #region プロパティ

        /// <summary>
        /// Each list is created once and has a private setter, so outside code can change a list's
        /// contents but never swap the list, and a reference taken earlier keeps seeing later
        /// changes.
        /// </summary>
        private ObservableCollection<CategoryCollectionItem> _Expense = new ObservableCollection<CategoryCollectionItem>();
        public ObservableCollection<CategoryCollectionItem> Expense
        {
            get { return _Expense; }
            private set { _Expense = value; }
        }

        private ObservableCollection<CategoryCollectionItem> _Income = new ObservableCollection<CategoryCollectionItem>();
        public ObservableCollection<CategoryCollectionItem> Income
        {
            get { return _Income; }
            private set { _Income = value; }
        }

        /// <summary>
        /// The undefined lists are filled by AddUndefinedCategoryName, directly or through the
        /// lookups here and the v1 loader. CleanCategoryCollection prunes names that later appear
        /// in the defined list of the same kind.
        /// </summary>
        private ObservableCollection<CategoryCollectionItem> _UndefinedExpense = new ObservableCollection<CategoryCollectionItem>();
        public ObservableCollection<CategoryCollectionItem> UndefinedExpense
        {
            get { return _UndefinedExpense; }
            private set { _UndefinedExpense = value; }
        }

        private ObservableCollection<CategoryCollectionItem> _UndefinedIncome = new ObservableCollection<CategoryCollectionItem>();
        public ObservableCollection<CategoryCollectionItem> UndefinedIncome
        {
            get { return _UndefinedIncome; }
            private set { _UndefinedIncome = value; }
        }

        #endregion

        #region 機能

        /// <summary>
        /// カテゴリが定義されているか
        /// </summary>
        /// <param name="isExpense"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool CheckDefined(bool isExpense, string name)
        {
            // The name is registered as undefined before the check whenever it is missing from the
            // defined list, so calling this has that side effect. The result itself is read only
            // from the defined list.
            AddUndefinedCategoryName(isExpense, name);

            if (isExpense)
            {
                return (this.Expense.Any((n) => n.Name == name));
            }
            else
            {
                return (this.Income.Any((n) => n.Name == name));
            }
        }

        /// <summary>
        /// The returned position belongs to the defined list when the name is defined, and to the
        /// matching undefined list otherwise, so the same number can point into different lists.
        /// Example: with Expense [Food, Rent], the name Rent gives 1. With UndefinedExpense [Gift],
        /// the name Taxi is appended there and also gives 1.
        /// </summary>
        public int GetCategoryIndex(bool isExpense, string name)
        {
            // After this call the name sits in either the defined or the undefined list of its
            // kind, so one of the searches below finds it.
            AddUndefinedCategoryName(isExpense, name);

            if (isExpense)
            {
                if (Expense.Any((n) => n.Name == name))
                {
                    // Each item is paired with its position, so the first match returns its index.
                    // If a name appears twice, the earlier position wins.
                    foreach (var vi in Expense.Select((v, i) => new { v, i }))
                    {
                        if (vi.v.Name == name)
                        {
                            return vi.i;
                        }
                    }
                }
                else
                {
                    foreach (var vi in UndefinedExpense.Select((v, i) => new { v, i }))
                    {
                        if (vi.v.Name == name)
                        {
                            return vi.i;
                        }
                    }
                }
            }
            else
            {
                if (Income.Any((n) => n.Name == name))
                {
                    foreach (var vi in Income.Select((v, i) => new { v, i }))
                    {
                        if (vi.v.Name == name)
                        {
                            return vi.i;
                        }
                    }
                }
                else
                {
                    foreach (var vi in UndefinedIncome.Select((v, i) => new { v, i }))
                    {
                        if (vi.v.Name == name)
                        {
                            return vi.i;
                        }
                    }
                }
            }
            throw new InvalidOperationException();
        }

        public void AddUndefinedCategoryName(bool isExpense, string name)
        {
            CategoryCollectionItem categoryItem = new CategoryCollectionItem(name);
            if (isExpense)
            {
                // Names match by ordinal, case-sensitive string equality, so Food and food count
                // as different categories.
                if (Expense.Any((n) => n.Name == name)) return;
                if (UndefinedExpense.Any((n) => n.Name == name)) return;
                // A name is added only when it is absent from both the defined and the undefined
                // list of its kind, so repeated calls with one name add it at most once.
                UndefinedExpense.Add(categoryItem);
            }
            else
            {
                if (Income.Any((n) => n.Name == name)) return;
                if (UndefinedIncome.Any((n) => n.Name == name)) return;
                UndefinedIncome.Add(categoryItem);
            }
        }

        /// <summary>
        /// Appends without checking for duplicates or blank names, unlike AddUndefinedCategoryName;
        /// CleanCategoryCollection removes those later. A type outside the four handled cases is
        /// silently ignored.
        /// </summary>
        public void Add(CategoryType type, string categoryName)
        {
            switch (type)
            {
                case CategoryType.DefinedExpenseCategory:
                    Expense.Add(new CategoryCollectionItem(categoryName));
                    break;
                case CategoryType.DefinedIncomeCategory:
                    Income.Add(new CategoryCollectionItem(categoryName));
                    break;
                case CategoryType.UndefinedExpenseCategory:
                    UndefinedExpense.Add(new CategoryCollectionItem(categoryName));
                    break;
                case CategoryType.UndefinedIncomeCategory:
                    UndefinedIncome.Add(new CategoryCollectionItem(categoryName));
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the first item in the chosen list whose name matches. It returns null when no
        /// item matches or when the type is not one of the four handled cases.
        /// </summary>
        public CategoryCollectionItem GetCategoryCollectionItem(CategoryType type, string categoryName)
        {
            switch (type)
            {
                case CategoryType.DefinedExpenseCategory:
                    foreach (var v in Expense)
                    {
                        if (v.Name == categoryName)
                        {
                            return v;
                        }
                    }
                    break;
                case CategoryType.DefinedIncomeCategory:
                    foreach (var v in Income)
                    {
                        if (v.Name == categoryName)
                        {
                            return v;
                        }
                    }
                    break;
                case CategoryType.UndefinedExpenseCategory:
                    foreach (var v in UndefinedExpense)
                    {
                        if (v.Name == categoryName)
                        {
                            return v;
                        }
                    }
                    break;
                case CategoryType.UndefinedIncomeCategory:
                    foreach (var v in UndefinedIncome)
                    {
                        if (v.Name == categoryName)
                        {
                            return v;
                        }
                    }
                    break;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Removes every checked item from the chosen list. An unknown type throws here, whereas
        /// Add silently ignores one.
        /// </summary>
        public void DeleteCheckdCategoryCollectionItem(CategoryType type)
        {
            ObservableCollection<CategoryCollectionItem> item;
            switch (type)
            {
                case CategoryType.DefinedExpenseCategory:
                    item = Expense;
                    break;
                case CategoryType.DefinedIncomeCategory:
                    item = Income;
                    break;
                case CategoryType.UndefinedExpenseCategory:
                    item = UndefinedExpense;
                    break;
                case CategoryType.UndefinedIncomeCategory:
                    item = UndefinedIncome;
                    break;
                default:
                    throw new InvalidOperationException();
            }

            // The walk runs from the end, so RemoveAt only shifts items that were already visited.
            // Walking forward would skip the item that follows each removed one.
            for (int i = item.Count - 1; 0 <= i; i--)
            {
                if (item[i].IsChecked)
                {
                    item.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// The three passes must run in this order: blank names are gone before duplicates are
        /// counted, and duplicates are merged before undefined names are compared with the defined
        /// lists.
        /// </summary>
        public void CleanCategoryCollection()
        {
            // 空の項目名を削除する。
            List<ObservableCollection<CategoryCollectionItem>> categorys = new List<ObservableCollection<CategoryCollectionItem>>();
            categorys.Add(this.Expense);
            categorys.Add(this.Income);
            categorys.Add(this.UndefinedExpense);
            categorys.Add(this.UndefinedIncome);
            foreach (var category in categorys)
            {
                for (int i = category.Count - 1; 0 <= i; --i)
                {
                    if (string.IsNullOrWhiteSpace(category[i].Name))
                    {
                        category.RemoveAt(i);
                    }
                }
            }

            // 重複に対応する
            foreach (var category in categorys)
            {
                // Distinct is a lazy query over category, so it is copied into tmpCategory before
                // category.Clear; otherwise it would read an emptied list. The rebuilt list holds
                // new items, so IsChecked flags and PropertyChanged handlers on the old items are
                // not kept. Example: Food, Rent, Food becomes two fresh items, Food and Rent.
                var tmpList = category.Select((n) => n.Name).Distinct();
                if (tmpList.Count() != category.Count())
                {
                    ObservableCollection<CategoryCollectionItem> tmpCategory = new ObservableCollection<CategoryCollectionItem>();
                    foreach (var tmp in tmpList)
                    {
                        tmpCategory.Add(new CategoryCollectionItem(tmp));
                    }
                    category.Clear();
                    foreach (var tmp in tmpCategory)
                    {
                        category.Add(tmp);
                    }
                }
            }

            // 未定義入力費目削除
            var newUndefinedExpense = UndefinedExpense.Where((undef) => Expense.Any((n) => n.Name == undef.Name));
            if (newUndefinedExpense.Count() != 0)
            {
                // ToList copies the kept items before Clear, because the query reads
                // UndefinedExpense itself.
                var unev = UndefinedExpense.Where((undef) => !Expense.Any((n) => n.Name == undef.Name)).ToList();
                UndefinedExpense.Clear();
                foreach (var v in unev)
                {
                    UndefinedExpense.Add(v);
                }

            }

            // The same pruning is applied to income, checking UndefinedIncome names against
            // Income.
            var newUndefinedIncome = UndefinedIncome.Where((undef) => Income.Any((n) => n.Name == undef.Name));
            if (newUndefinedIncome.Count() != 0)
            {
                var unev = UndefinedIncome.Where((undef) => !Income.Any((n) => n.Name == undef.Name)).ToList();
                UndefinedIncome.Clear();
                foreach (var v in unev)
                {
                    UndefinedIncome.Add(v);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// A named list entry with a check flag. The constructor writes the field directly, so creating
    /// an item raises no PropertyChanged.
    /// </summary>
    public class CategoryCollectionItem : INotifyPropertyChanged
    {
        public CategoryCollectionItem(string categoryName)
        {
            _Name = categoryName;
        }

        #region INotifyPropertyChanged メンバ
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region プロパティ

        private string _Name;
        public string Name
        {
            get { return _Name; }
            // PropertyChanged is raised on every assignment, even when the new value equals the
            // old one.
            set
            {
                _Name = value;
                this.NotifyPropertyChanged("Name");
            }
        }

        private bool _IsChecked;
        public bool IsChecked
        {
            get { return _IsChecked; }
            set
            {
                _IsChecked = value;
                this.NotifyPropertyChanged("IsChecked");
            }
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            // The event is null while no handler is attached, so it is tested before being raised.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
    /// <summary>
    /// 一行を表すデータ
    /// </summary>
    public class DayItemInfoNotify : IDayItemInfo, INotifyPropertyChanged
    {
        #region プロパティの読み書き
        /// <summary>
        /// Setters store any value without range checks. Both loaders set Year as a byte plus 1900
        /// and Day from the top five bits of a byte, so loaded values fall in 1900–2155 and 0–31.
        /// </summary>
        private int _Year;
        /// <summary>
        /// 年
        /// </summary>
        public int Year
        {
            get { return this._Year; }
            set
            {
                this._Year = value;
                this.NotifyPropertyChanged("Year");
            }
        }

        private int _Month;
        /// <summary>
        /// 月
        /// </summary>
        public int Month
        {
            get { return this._Month; }
            set
            {
                this._Month = value;
                this.NotifyPropertyChanged("Month");
            }
        }

        private int _Day;
        /// <summary>
        /// 日
        /// </summary>
        public int Day
        {
            get { return this._Day; }
            set
            {
                this._Day = value;
                this.NotifyPropertyChanged("Day");
            }
        }

        private bool _IsExpense;
        /// <summary>
        /// 支出ならtrue
        /// </summary>
        public bool IsExpense
        {
            get { return this._IsExpense; }
            set
            {
                this._IsExpense = value;
                this.NotifyPropertyChanged("IsExpense");
            }
        }

        private string _Category;
        /// <summary>
        /// カテゴリ
        /// </summary>
        public string Category
        {
            get { return this._Category; }
            set
            {
                this._Category = value;
                this.NotifyPropertyChanged("Category");
            }
        }

        /// <summary>
        /// The v1 loader fills this by parsing text, and the v2 loader by converting an eight-byte
        /// double.
        /// </summary>
        private decimal _Amount;
        /// <summary>
        /// 金額
        /// </summary>
        public decimal Amount
        {
            get { return this._Amount; }
            set
            {
                this._Amount = value;
                this.NotifyPropertyChanged("Amount");
            }
        }

        private string _Memo;
        /// <summary>
        /// 費用メモ
        /// </summary>
        public string Memo
        {
            get { return this._Memo; }
            set
            {
                this._Memo = value;
                this.NotifyPropertyChanged("Memo");
            }
        }
        #endregion

        #region INotifyPropertyChanged メンバ
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// Every setter above calls this with its own property name; the null test mirrors the one
        /// in CategoryCollectionItem.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
