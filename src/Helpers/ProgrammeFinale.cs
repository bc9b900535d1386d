/*
 * Plain record holding an event name, a category and a list of heats.
 */
using System.Collections.Generic;
using GalneRio.Model;

namespace GalneRio.Helpers
{
    public class ProgrammeFinale
    {
        public string Epreuve { get; set; }
        public Category Category { get; set; }
        public List<Heat> Heats { get; set; }
    }
}
