// Example host: loads a song sheet, transposes it and prints it block by block.
// Usage: NoteBoardExample.exe <sheet file> [key offset]
using System;
using System.Linq;
using NoteBoardLibrary;

namespace NoteBoardExample
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var note = new NoteResouce();
            note.FileFullPath = args[0];
            if (args.Length > 1)
                note.KeyOffset = int.Parse(args[1]);
            if (note.CanChangeKey)
                Console.WriteLine("Key: {0}", note.KeyInfo.OffSet(note.KeyOffset).Name);

            while (!note.NoteIsEnd)
            {
                NoteInfo block = note.Next();
                if (block.ContainNextMark)
                    Console.WriteLine("[{0}]", block.NextMarkString);
                if (block.Chords.Count > 0)
                    Console.WriteLine(string.Join(" ", block.ChordIsLevel
                        ? block.Chords.Select(c => NoteResouce.LevelToChord(c, block.MusicalScale))
                        : block.Chords));
                if (block.Lyrics.Count > 0)
                    Console.WriteLine(string.Join(" ", block.Lyrics));
                if (block.ContainPreviousMark)
                    Console.WriteLine("[end {0}]", block.PreviousMarkString);
            }

            // Writes a transposed key back into the sheet's [key:] line.
            note.CloseFile();
            note.Abort();
        }
    }
}
