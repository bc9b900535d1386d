/*
 * Pairs one category with its results; the list starts empty so callers can add to it directly.
 */
using System.Collections.Generic;
using GalneRio.Model;

namespace GalneRio.View.Data
{
    public class ClubResultCategory
    {
        
        public Category Category { get; set; }
        public List<Result> Results { get; set; }

        public ClubResultCategory()
        {
            Results = new List<Result>();
        }

    }
}
