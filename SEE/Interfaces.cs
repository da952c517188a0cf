using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SEE
{
    public interface ICloneable<T>
    {
        T Clone();
    }

    public delegate void ChangedDelegate();

    /// <summary>Marks an object that its user may tag.</summary>
    public interface ITagable
    {
    }

    /// <summary>An object that tells when it changed.</summary>
    public interface INotifyChanged
    {
        event ChangedDelegate Changed;
    }

    public interface INotifyChangedExt : INotifyChanged
    {
    }

    /// <summary>
    /// A live list of TIface over a list of TImpl: what is read, added or removed goes through to
    /// the inner list.
    /// </summary>
    public class InterfaceList<TImpl, TIface> : IList<TIface> where TImpl : TIface
    {
        private readonly IList<TImpl> mList;

        public InterfaceList(IList<TImpl> list)
        {
            mList = list;
        }

        public TIface this[int index]
        {
            get { return mList[index]; }
            set { mList[index] = (TImpl)value; }
        }

        public int Count => mList.Count;
        public bool IsReadOnly => mList.IsReadOnly;
        public void Add(TIface item) => mList.Add((TImpl)item);
        public void Clear() => mList.Clear();
        public bool Contains(TIface item) => item is TImpl impl && mList.Contains(impl);
        public void CopyTo(TIface[] array, int arrayIndex) { foreach (TImpl item in mList) array[arrayIndex++] = item; }
        public IEnumerator<TIface> GetEnumerator() => mList.Cast<TIface>().GetEnumerator();
        public int IndexOf(TIface item) => item is TImpl impl ? mList.IndexOf(impl) : -1;
        public void Insert(int index, TIface item) => mList.Insert(index, (TImpl)item);
        public bool Remove(TIface item) => item is TImpl impl && mList.Remove(impl);
        public void RemoveAt(int index) => mList.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
