/*
 * Steps through an object array for non-generic IEnumerator callers, starting before the first
 * element.
 */
using System;
using System.Collections;

namespace Zaltetec.Monitoring.View.Controls
{
    internal class GenericEnumerator : IEnumerator
    {
        private readonly object[] _list;
        private int _position = -1;

        public GenericEnumerator(object[] list)
        {
            _list = list;
        }

        public bool MoveNext()
        {
            // Keeps counting past the end, so once the last element is passed MoveNext returns
            // false until Reset.
            _position++;
            return _position < _list.Length;
        }

        public void Reset()
        {
            _position = -1;
        }

        public object Current
        {
            get
            {
                try
                {
                    // Reading Current before the first MoveNext (position -1) or after the end
                    // raises InvalidOperationException instead of the array's index error.
                    return _list[_position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
