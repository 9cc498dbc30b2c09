/*
 * A slot symbol identified by an integer id, where id 0 counts as empty.
 */
#region Using Directives


using UnityEngine;

#endregion

namespace RENROREX.Slots
{
    public struct Symbol
    {
        public string Name;
        public int Id;

        public Symbol(int id, string name = null)
        {
            Id = id;
            // With no name given, the id's text is used, so id 7 is named "7".
            Name = name ?? id.ToString();
        }

        /// <summary>
        /// Never assigned, so Empty is the default value with Id 0 and a null Name.
        /// </summary>
        static Symbol empty;

        public bool IsEmpty
        {
            get { return Id == 0; }
        }

        public static Symbol Empty
        {
            get { return empty; }
        }
    }
}
