/*
 * Holds one organizational-unit node: its name, domain, path, nesting level (starting at 1) and a
 * SortedList of child nodes, comparable by display name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace LS
{
    public class OU : System.IComparable
    {
        public System.Collections.SortedList Children = new System.Collections.SortedList();
        public string Displayname;
        public string Domain;
        public string Fullpath;
        public int Level = 1;
        public string Total;

        public OU()
        {
        }

        /// <summary>
        /// A null argument sorts before this node; an OU compares by Displayname and any other
        /// object by its ToString text, both ignoring case under the invariant culture.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;
            if (obj.GetType() == typeof(OU))
                return string.Compare(this.Displayname, (obj as OU).Displayname, StringComparison.InvariantCultureIgnoreCase);
            else
                return string.Compare(this.Displayname, obj.ToString(), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
