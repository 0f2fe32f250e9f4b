// Stand-in for Odin Inspector (namespace Sirenix.OdinInspector): the editor attributes and dropdown
// helpers the game names. It is not Odin Inspector; nothing here acts at run time.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ValueDropdownAttribute : Attribute
    {
        public ValueDropdownAttribute(string valuesGetter)
        {
        }

        public bool IsUniqueList { get; set; }
    }

    public struct ValueDropdownItem
    {
        public string Text;
        public object Value;

        public ValueDropdownItem(string text, object value)
        {
            this.Text = text;
            this.Value = value;
        }
    }

    public struct ValueDropdownItem<T>
    {
        public string Text;
        public T Value;

        public ValueDropdownItem(string text, T value)
        {
            this.Text = text;
            this.Value = value;
        }
    }

    public class ValueDropdownList<T> : List<ValueDropdownItem<T>>
    {
        public void Add(string text, T value)
        {
            this.Add(new ValueDropdownItem<T>(text, value));
        }
    }
}
