using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ViewModelTools
{
    /// <summary>
    /// An observable copy of a list that stays linked to it: every add, remove, replacement, move
    /// and clear made through the collection is made in the list too.
    /// </summary>
    public class LinkedObservableCollection<T> : ObservableCollection<T>
    {
        private readonly IList<T> linkedList;

        public LinkedObservableCollection(IList<T> linkedList)
            : base(linkedList)
        {
            this.linkedList = linkedList;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            linkedList.Clear();
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            linkedList.Insert(index, item);
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            base.MoveItem(oldIndex, newIndex);
            T item = linkedList[oldIndex];
            linkedList.RemoveAt(oldIndex);
            linkedList.Insert(newIndex, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            linkedList.RemoveAt(index);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            linkedList[index] = item;
        }
    }
}
