/*
 * Pairs a list of note strings with a list of NoteFileAttribute entries; the default constructor
 * starts both empty, while the other stores the given lists by reference, nulls included.
 */
using System;
using System.Collections.Generic;

namespace NoteBoardLibrary
{

    public class NoteAndKey
    {
        public NoteAndKey()
        {
            Notes = new List<string>();
            Attribute = new List<NoteFileAttribute>();
        }

        public NoteAndKey(List<string> note, List<NoteFileAttribute> attribute)
        {
            Notes = note;
            Attribute = attribute;
        }

        public List<string> Notes { get; set; }
        public List<NoteFileAttribute> Attribute { get; set; }
    }
}
