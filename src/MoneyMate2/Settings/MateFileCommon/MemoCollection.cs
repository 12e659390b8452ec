/*
 * Keeps an observable list of memo entries, each with a name and a check flag that raise change
 * notifications for bindings. Lookups match names by exact string equality. The removal methods
 * walk backwards, so deleting an item never shifts an index still to be visited.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MoneyMate2.Settings.MateFileCommon
{
    public class MemoCollection : ObservableCollection<MemoCollectionItem>
    {
        public void Add(string memo)
        {
            this.Add(new MemoCollectionItem(memo));
        }

        public bool Contains(string memo)
        {
            return this.Any(item => item.Name == memo);
        }

        /// <summary>
        /// Returns the index of the first item whose name matches, or -1 when none does.
        /// </summary>
        public int IndexOf(string memo)
        {
            if (this.Contains(memo) == false) return -1;

            foreach (var iv in this.Select((v, i) => new { v, i }))
            {
                if (iv.v.Name == memo) return iv.i;
            }

            throw new InvalidOperationException();
        }
        public void DeleteCheckdMemoCollectionItem()
        {
            for (int i = (this.Count - 1); 0 <= i; i--)
            {
                var item = this[i];

                if (item.IsChecked == false) continue;
                this.RemoveAt(i);
            }
        }
        public void CleanMemoCollection()
        {
            for (int i = this.Count - 1; 0 <= i; i--)
            {
                if (string.IsNullOrWhiteSpace(this[i].Name)) this.RemoveAt(i);
            }

            // Distinct keeps the first occurrence of each name in its original order and is
            // evaluated lazily, so it is fully copied into hitCollection before Clear empties the
            // source.
            var usedCollection = this.Select(n => n.Name).Distinct();

            // For example, names a, b, a give two distinct names against a count of three, so the
            // list is rebuilt as a, b; the rebuilt items are new objects, so their IsChecked
            // starts false.
            if (usedCollection.Count() == this.Count) return;

            var hitCollection = new MemoCollection();

            foreach (var name in usedCollection) hitCollection.Add(new MemoCollectionItem(name));

            this.Clear();

            foreach (var item in hitCollection) this.Add(item);
        }
    }

    public class MemoCollectionItem : INotifyPropertyChanged
    {
        private string _Name;
        private bool _IsChecked;



        public MemoCollectionItem(string memo)
        {
            _Name = memo;
        }

        public string Name
        {
            set
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
            get { return _Name; }
        }
        public bool IsChecked
        {
            set
            {
                _IsChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
            get { return _IsChecked; }
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(
                this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
