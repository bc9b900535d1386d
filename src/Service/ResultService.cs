/*
 * Turns recorded heat outcomes into ranked, scored results, then sums those scores per club and
 * per licensed competitor. ComputeResults is the entry point for one round. It sends pool rounds
 * to time rankings, either overall or by category and with A/B final handling, and sends every
 * other round to ranking by the places already stored on each heat result. Places 1 to 16 score
 * through the shared DataAccessService.Instance.PointByPlace table at index place minus 1, and the
 * time rankings use place 0 for unplaced entries that score nothing. The club and licensed tallies
 * call ComputeResults round by round, sort by position, group by the club or category of each
 * team's first engagement and count only a team's first three results per group. Settings and data
 * come from the DataAccessService and XMIDataAccessService singletons, and the per-category club
 * tally also appends a detail file on disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using GalneRio.Model;
using GalneRio.Helpers;
using System.IO;
using System.Xml.Serialization;
using GalneRio.Service;

namespace GalneRio.Service
{
    public static class ResultService
    {
        #region Result Compute

        /// <summary>
        /// Picks the ranking for one round. Only EauPlate epreuves whose name lacks "SERC" are
        /// ranked by time. In an event ranked by categories, epreuves numbered above 1 still use
        /// the overall time ranking, and only the others are ranked per category. Every other
        /// speciality type, and SERC pool rounds, take the places already typed into each heat
        /// result. For example, in a category-ranked event an EauPlate epreuve numbered 1 goes to
        /// ComputeSwimResultByTimeAndCateg, while one numbered 2 goes to ComputeSwimResults.
        /// </summary>
        public static List<Result> ComputeResults(Round round)
        {
            List<Result> computedResults = new List<Result>();
            Epreuve epreuve = round.Epreuve;
            // Contains looks for "SERC" anywhere in the epreuve name, so any pool epreuve whose
            // name holds that text is ranked by stored positions rather than by times.
            if (epreuve.Type == SpecialityType.EauPlate && !epreuve.Name.Contains("SERC"))
            {
                if (DataAccessService.Instance.CurrentEvent.IsRankedByCategories)
                {
                    if (round.Epreuve.Number > 1)
                    {
                        computedResults = ComputeSwimResults(round);
                    }
                    else {
                        computedResults = ComputeSwimResultByTimeAndCateg(round);
                    }
                }
                else
                {
                    computedResults = ComputeSwimResults(round);
                }
            }
            else
            {
                computedResults = ComputeResultByPosition(round);
            }
            return computedResults;
        }

        /// <summary>
        /// Ranks a round from the places stored on each HeatResult rather than from times. A series
        /// round copies each stored place unchanged across all its heats, so two heats can each
        /// hold a place 1. A finals round shifts the B final behind the A final. The list is built
        /// B final first and then A final, and is not sorted here. The club tallies sort it by
        /// position afterwards.
        /// </summary>
        public static List<Result> ComputeResultByPosition(Round round)
        {
            List<Result> listResult = new List<Result>();

            if (round.RoundType == RoundType.Series)
            {
                foreach (Heat heat in round.Heats)
                {
                    foreach (HeatResult hr in heat.HeatResults)
                    {
                        Result r = new Result() { 
                            HeatResult = hr, 
                            Point = 0, 
                            Position = hr.Position,
                            IsForfeit = hr.IsForfeit,
                            IsDisqualified = hr.IsDisqualified
                        };
                        // Only stored places 1 to 16 score, read from PointByPlace at index place
                        // minus 1, so place 3 reads entry 2. Place 0 and places above 16 keep the
                        // 0 points set above.
                        if (hr.Position <= 16 && hr.Position != 0)
                        {
                            r.Point = DataAccessService.Instance.PointByPlace[hr.Position - 1];
                        }
                        listResult.Add(r);
                    }
                }
            }
            else
            {
                // Find returns the first heat flagged for each final, or null. The round must
                // contain an A final heat, because its result count is read straight away and
                // offsets every B final place.
                Heat bmHeat = round.Heats.ToList().Find(h => h.IsFinalB);
                Heat amHeat = round.Heats.ToList().Find(h => h.IsFinalA);
                int amCount = amHeat.HeatResults.Count;
                
                if (bmHeat != null)
                {
                    foreach (HeatResult hr in bmHeat.HeatResults)
                    {
                        Result r = new Result()
                        {
                            HeatResult = hr,
                            IsForfeit = hr.IsForfeit,
                            IsDisqualified = hr.IsDisqualified
                        };
                        // B final places follow the A final. With 8 swimmers in the A final, third
                        // place in the B final becomes place 11 and scores PointByPlace[10]. A
                        // shifted place above 16 is kept but scores nothing, and a stored place of
                        // 0 skips this step.
                        if (hr.Position != 0)
                        {
                            r.Position = hr.Position + amCount;
                            if (r.Position <= 16)
                            {
                                r.Point = DataAccessService.Instance.PointByPlace[r.Position - 1];
                            }
                        }

                        // A disqualified B finalist is shifted the same way even when its stored
                        // place is 0, and gets a flat 1 point instead of the table value. The
                        // forfeit check runs after this, so a result that is both disqualified and
                        // forfeited keeps its shifted place but ends with 0 points.
                        if (hr.IsDisqualified)
                        {
                            r.Position = hr.Position + amCount;
                            r.Point = 1;
                        }
                        if(hr.IsForfeit)
                        {
                            r.Point = 0;
                        }
                        listResult.Add(r);
                    }
                }
                if (amHeat != null)
                {
                    foreach (HeatResult hr in amHeat.HeatResults)
                    {
                        Result r = new Result()
                        {
                            HeatResult = hr,
                            IsForfeit = hr.IsForfeit,
                            IsDisqualified = hr.IsDisqualified
                        };
                        // A final places are used unshifted: place 2 scores PointByPlace[1].
                        if (hr.Position != 0)
                        {
                            r.Position = hr.Position;
                            if (hr.Position <= 16)
                            {
                                r.Point = DataAccessService.Instance.PointByPlace[hr.Position - 1];
                            }
                        }
                        // A disqualified A finalist is moved to the last place of the A final,
                        // which is the heat size, overriding its stored place. Its score depends
                        // on that size. With 6 swimmers it becomes place 6 with 10 points, and
                        // with 12 swimmers place 12 with 1 point. Above 16 swimmers it keeps
                        // whatever place was set above and scores 0.
                        if (hr.IsDisqualified)
                        {
                            if (amCount <= 8)
                            {
                                r.Position = amCount;
                                r.Point = 10;
                            }
                            else if (amCount <= 16)
                            {
                                r.Position = amCount;
                                r.Point = 1;
                            }
                            else
                            {
                                r.Point = 0;
                            }
                        }

                        // Forfeit is checked last, so it overrides any score set by the place or
                        // disqualification rules while leaving the place as already set.
                        if (hr.IsForfeit)
                        {
                            r.Point = 0;
                        }
                        listResult.Add(r);
                    }
                }
            }
            return listResult;
        }

        /// <summary>
        /// Time ranking across all categories. A finals round numbered 1 merges two sources: the A
        /// and B final ranking from ComputeSwimResultByTimeFinalHeat, followed by the rest of the
        /// field taken from the same epreuve's series round. A round of any type other than Series
        /// or Finales returns an empty list.
        /// </summary>
        public static List<Result> ComputeSwimResults(Round round)
        {
            List<Result> listResults = new List<Result>();
            // evt is only needed to locate, through its meetings, the series round that fed these
            // finals.
            Event evt = DataAccessService.Instance.CurrentEvent;
            
            // Series and team finals are ranked purely by time across all heats; individual
            // finals instead rank the A and B finals and then append the remaining series
            // swimmers.
            if (round.RoundType == RoundType.Series || (round.RoundType == RoundType.Finales && round.Epreuve.Number > 1))
            {
                listResults = ComputeSwimResultByTime(round);
            }
            else if (round.RoundType == RoundType.Finales)
            {
                listResults = ComputeSwimResultByTimeFinalHeat(round);

                // Flattens every element of every meeting in the current event. It then takes the
                // first element of the same epreuve, matched by Id, whose round type is Series,
                // and uses that element's Round. FirstOrDefault gives null when no such element
                // exists.
                Round seriesRound = evt.Meetings.SelectMany(meeting => meeting.MeetingElements, (meeting, me) => new { meeting, me })
                                        .Where(c => c.me.Epreuve.Id == round.Epreuve.Id && c.me.RoundType == RoundType.Series)
                                        .Select(c => c.me.Round).FirstOrDefault();

                List<Result> remainingResults = new List<Result>();
                if (round.Epreuve.Number == 1)
                {
                    // Ranks the whole series field by time across its heats, points included. The
                    // list is then reordered with CompareResultByTime before the finalists are
                    // filtered out.
                    remainingResults = ComputeSwimResultByTime(seriesRound);
                    remainingResults.Sort(new Comparison<Result>(Comparer.CompareResultByTime));
                    // The swimmers of the A and B finals are already ranked there, so they are
                    // removed from the series list by team; the others follow with their series
                    // places.
                    remainingResults.RemoveAll(r => listResults.Exists(f => f.HeatResult.CurrentTeam == r.HeatResult.CurrentTeam));
                    // Final results come first in the returned list and the remaining series
                    // swimmers come after them. The remaining swimmers keep the points computed
                    // for the series unchanged. Matching on CurrentTeam means a team in either
                    // final is dropped from every series entry it holds.
                    listResults.AddRange(remainingResults);
                }
            }
            return listResults;
        }

        /// <summary>
        /// Ranks a finals round by time within each final heat, B final first and A final second.
        /// Each final is sorted on its own with CompareHeatResultByPerf, and no times are compared
        /// across the two heats. A swimmer's place therefore comes from the heat they are in, and B
        /// final places start after the A final's size. Heats flagged as neither A nor B final are
        /// ignored.
        /// </summary>
        public static List<Result> ComputeSwimResultByTimeFinalHeat(Round round)
        {
            List<Result> results = new List<Result>();
            Heat bmHeat = round.Heats.ToList().Find(h => h.IsFinalB);
            Heat amHeat = round.Heats.ToList().Find(h => h.IsFinalA);
            
            List<HeatResult> allHeatResults = new List<HeatResult>();

            // The B final is only ranked inside this block, where the A final's size sets the
            // offset. With no B final heat, the method goes straight to the A final.
            if (bmHeat != null)
            {
                int amCount = amHeat.HeatResults.Count;
                foreach (HeatResult hr in bmHeat.HeatResults)
                {
                    allHeatResults.Add(hr);
                }

                // After sorting by performance, the index i is the time order, and each place is
                // derived from it. With 8 swimmers in the A final, the fastest B finalist gets (0
                // + 1) + 8 = 9.
                allHeatResults.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

                Result currentResult = null;
                for (int i = 0; i < allHeatResults.Count; i++)
                {
                    Result res = new Result();
                    res.HeatResult = allHeatResults[i];
                    res.IsForfeit = allHeatResults[i].IsForfeit;
                    res.IsDisqualified = allHeatResults[i].IsDisqualified;
                    if (currentResult != null)
                    {
                        if (res.IsForfeit || res.IsDisqualified)
                        {
                            // Disqualifications keep their raw index place instead of sharing a
                            // tied place, so they are never merged into a tie with the swimmer
                            // before them; a forfeit is then unplaced below.
                            res.Position = (i + 1) + amCount;
                        }
                        else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, allHeatResults[i]) == 0)
                        {
                            // A time equal to the previous entry copies its place, so a tie shares
                            // a place and the next different time takes its index place. Times of
                            // 1:05, 1:05 and 1:06 behind an 8-swimmer A final give places 9, 9 and
                            // 11.
                            res.Position = currentResult.Position;
                        }
                        else
                        {
                            res.Position = (i + 1) + amCount;
                        }
                    }
                    else
                    {
                        // The first entry always takes the first place of the heat, flagged or
                        // not, because only later entries are tested for forfeit or
                        // disqualification. A forfeit is still reset to 0 just below.
                        res.Position = (i + 1) + amCount;
                    }
                    // As in the series, a forfeit is unplaced and scores nothing.
                    if (res.IsForfeit)
                    {
                        res.Position = 0;
                    }
                    // Scores the first sixteen sorted entries of the heat that hold a place. The
                    // table entry is chosen by the place, not by i, so the fastest B finalist
                    // behind an 8-swimmer A final reads PointByPlace[8].
                    if (i <= 15 && res.Position != 0)
                    {
                        res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                    }
                    // currentResult always holds the previous entry, flagged or not, so the tie
                    // test compares neighbours in sorted order.
                    currentResult = res;
                    results.Add(res);
                }
            }

            if (amHeat != null)
            {
                // The same list is reused for the A final, so it must be cleared first. Otherwise
                // B finalists would be ranked again among the A finalists.
                allHeatResults.Clear();
                foreach (HeatResult hr in amHeat.HeatResults)
                {
                    allHeatResults.Add(hr);
                }

                allHeatResults.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

                Result currentResult = null;
                for (int i = 0; i < allHeatResults.Count; i++)
                {
                    Result res = new Result();
                    res.HeatResult = allHeatResults[i];
                    res.IsForfeit = allHeatResults[i].IsForfeit;
                    res.IsDisqualified = allHeatResults[i].IsDisqualified;
                    if (currentResult != null)
                    {
                        if (res.IsForfeit || res.IsDisqualified)
                        {
                            // Every disqualified swimmer after the first in the A final is placed
                            // eighth, whatever the heat size, and is scored as eighth place; a
                            // forfeit is then unplaced below.
                            res.Position = 8;
                        }
                        else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, allHeatResults[i]) == 0)
                        {
                            res.Position = currentResult.Position;
                        }
                        else
                        {
                            // A final places are not offset, so the second fastest takes place 2
                            // and scores PointByPlace[1].
                            res.Position = (i + 1);
                        }
                    }
                    else
                    {
                        res.Position = (i + 1);
                    }
                    // As in the series, a forfeit is unplaced and scores nothing.
                    if (res.IsForfeit)
                    {
                        res.Position = 0;
                    }
                    if (i <= 15 && res.Position != 0)
                    {
                        res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                    }
                    currentResult = res;
                    results.Add(res);
                }
            }

            return results;
        }

        /// <summary>
        /// Ranks every result of every heat in the round as one field by time, using
        /// CompareHeatResultByPerf. The counter i holds the last place handed out. A tie takes i
        /// and then advances it, while a new time advances i first and then takes it. For example,
        /// times of 1:02, 1:02 and 1:04 give places 1, 1 and 3. Results are returned in time order.
        /// </summary>
        public static List<Result> ComputeSwimResultByTime(Round round)
        {
            List<Result> listResults = new List<Result>();
            List<HeatResult> allHeatsOrderedByTime = new List<HeatResult>();

            foreach (Heat h in round.Heats)
            {
                foreach (HeatResult hr in h.HeatResults)
                {
                    allHeatsOrderedByTime.Add(hr);
                }
            }

            allHeatsOrderedByTime.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

            Result currentResult = null;

            int i = 1;
            for (int j = 0; j < allHeatsOrderedByTime.Count; j++)
            {
                Result res = new Result();
                res.HeatResult = allHeatsOrderedByTime[j];
                res.IsForfeit = allHeatsOrderedByTime[j].IsForfeit;
                res.IsDisqualified = allHeatsOrderedByTime[j].IsDisqualified;
                if (currentResult != null)
                {
                    // Forfeits, disqualifications and a performance of zero minutes, seconds and
                    // milliseconds all get place 0 and no points. The counter i is not advanced
                    // for these entries.
                    if(res.IsForfeit || res.IsDisqualified || (res.HeatResult.Perf.Minute == 0 && res.HeatResult.Perf.Second == 0 && res.HeatResult.Perf.Millisecond == 0))
                    {
                        res.Position = 0;
                    }
                    else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, allHeatsOrderedByTime[j]) == 0)
                    {
                        res.Position = i;
                        i++;
                    }
                    else
                    {
                        i++;
                        res.Position = i;
                    }
                }
                else
                {
                    if (res.IsForfeit || res.IsDisqualified || (res.HeatResult.Perf.Minute == 0 && res.HeatResult.Perf.Second == 0 && res.HeatResult.Perf.Millisecond == 0))
                    {
                        res.Position = 0;
                    }
                    else
                    {
                        res.Position = i;
                    }
                }
                // Place p scores PointByPlace[p - 1] when p is from 1 to 16. The (Position - 1) <=
                // 15 test expresses that range on the table index.
                if ((res.Position - 1) <= 15 && res.Position != 0)
                {
                    res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                }
                currentResult = res;
                listResults.Add(res);
            }
            return listResults;
        }

        /// <summary>
        /// Uses the same time ranking as ComputeSwimResultByTime, run separately for each category
        /// of the team in each result, so places and points restart in every category. Category
        /// objects are the dictionary keys, compared with Category's own equality. Results are
        /// returned category by category, each in time order.
        /// </summary>
        public static List<Result> ComputeSwimResultByTimeAndCategHeats(Round round)
        {
            List<Result> listResults = new List<Result>();
            List<HeatResult> allHeatsOrderedByTime = new List<HeatResult>();

            foreach (Heat h in round.Heats)
            {
                foreach (HeatResult hr in h.HeatResults)
                {
                    allHeatsOrderedByTime.Add(hr);
                }
            }

            // Groups results by hr.CurrentTeam.Category. The first result of a category creates
            // its list and later results append to it, keeping heat order until the sort below.
            Dictionary<Category, List<HeatResult>> dictResultByCateg = new Dictionary<Category, List<HeatResult>>();
            foreach (HeatResult hr in allHeatsOrderedByTime)
            {
                if (dictResultByCateg.ContainsKey(hr.CurrentTeam.Category))
                {
                    dictResultByCateg[hr.CurrentTeam.Category].Add(hr);
                }
                else
                {
                    List<HeatResult> l = new List<HeatResult>();
                    l.Add(hr);
                    dictResultByCateg.Add(hr.CurrentTeam.Category, l);
                }
            }

            foreach (KeyValuePair<Category, List<HeatResult>> keyValue in dictResultByCateg)
            {
                keyValue.Value.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

                Result currentResult = null;

                // i restarts for each category, so the fastest valid swimmer of every category
                // takes place 1 and scores PointByPlace[0].
                int i = 1;
                for (int j = 0; j < keyValue.Value.Count; j++)
                {
                    Result res = new Result();
                    res.HeatResult = keyValue.Value[j];
                    res.IsForfeit = keyValue.Value[j].IsForfeit;
                    res.IsDisqualified = keyValue.Value[j].IsDisqualified;
                    if (currentResult != null)
                    {
                        if (res.IsForfeit || res.IsDisqualified || (res.HeatResult.Perf.Minute == 0 && res.HeatResult.Perf.Second == 0 && res.HeatResult.Perf.Millisecond == 0))
                        {
                            res.Position = 0;
                        }
                        else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, keyValue.Value[j]) == 0)
                        {
                            res.Position = i;
                            i++;
                        }
                        else
                        {
                            i++;
                            res.Position = i;
                        }
                    }
                    else
                    {
                        if (res.IsForfeit || res.IsDisqualified || (res.HeatResult.Perf.Minute == 0 && res.HeatResult.Perf.Second == 0 && res.HeatResult.Perf.Millisecond == 0))
                        {
                            res.Position = 0;
                        }
                        else
                        {
                            res.Position = i;
                        }
                    }
                    if ((res.Position - 1) <= 15 && res.Position != 0)
                    {
                        res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                    }
                    currentResult = res;
                    listResults.Add(res);
                }
            }
            return listResults;
        }

        /// <summary>
        /// Ranks a finals round per category, where each category has its own A final heat and
        /// optionally a B final heat. When a category has a B final, it is ranked behind the A
        /// final's size exactly as in ComputeSwimResultByTimeFinalHeat. When it has none, the
        /// category's places after the A final are taken from the series ranking instead. Within
        /// each category, the B final or series remainder is added before the A final.
        /// </summary>
        public static List<Result> ComputeSwimResultByTimeAndCategFinal(Round round)
        {
            List<Result> listResults = new List<Result>();
            Dictionary<Category, List<Heat>> dictHeatByCateg = new Dictionary<Category, List<Heat>>();
            // A heat is filed under the category of its first result's team, so all its results
            // are counted under that one category. Empty heats are skipped and can never be found
            // as finals.
            foreach (Heat h in round.Heats)
            {
                if (h.HeatResults.Count > 0)
                {
                    HeatResult hr = h.HeatResults.FirstOrDefault();
                    if (dictHeatByCateg.ContainsKey(hr.CurrentTeam.Category))
                    {
                        dictHeatByCateg[hr.CurrentTeam.Category].Add(h);
                    }
                    else
                    {
                        List<Heat> l = new List<Heat>();
                        l.Add(h);
                        dictHeatByCateg.Add(hr.CurrentTeam.Category, l);
                    }
                }
            }

            foreach (KeyValuePair<Category, List<Heat>> keyValue in dictHeatByCateg)
            {
                // Within one category, Find takes the first heat flagged as each final. Both
                // branches below read the A final's results, so every category here needs an A
                // final heat.
                Heat bmHeat = keyValue.Value.Find(h => h.IsFinalB);
                Heat amHeat = keyValue.Value.Find(h => h.IsFinalA);

                List<HeatResult> allHeatResults = new List<HeatResult>();

                if (bmHeat != null)
                {
                    int amCount = amHeat.HeatResults.Count;
                    foreach (HeatResult hr in bmHeat.HeatResults)
                    {
                        allHeatResults.Add(hr);
                    }

                    allHeatResults.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

                    Result currentResult = null;
                    for (int i = 0; i < allHeatResults.Count; i++)
                    {
                        Result res = new Result();
                        res.HeatResult = allHeatResults[i];
                        res.IsForfeit = allHeatResults[i].IsForfeit;
                        res.IsDisqualified = allHeatResults[i].IsDisqualified;
                        if (currentResult != null)
                        {
                            if (res.IsForfeit || res.IsDisqualified)
                            {
                                res.Position = (i + 1) + amCount;
                            }
                            else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, allHeatResults[i]) == 0)
                            {
                                res.Position = currentResult.Position;
                            }
                            else
                            {
                                res.Position = (i + 1) + amCount;
                            }
                        }
                        else
                        {
                            res.Position = (i + 1) + amCount;
                        }
                        // As in the series, a forfeit is unplaced and scores nothing.
                        if (res.IsForfeit)
                        {
                            res.Position = 0;
                        }
                        if (i <= 15 && res.Position != 0)
                        {
                            res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                        }
                        currentResult = res;
                        listResults.Add(res);
                    }
                }
                else
                {
                    // Without a B final, the category's places after the A final come from the
                    // epreuve's first series round. That round is ranked through ComputeResults
                    // and filtered to the category whose Id matches the A finalists' team
                    // category. First throws if the epreuve has no series round.
                    List<Result> remainingResults = ComputeResults(
                        round.Epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series).First()
                        ).FindAll(rh => rh.HeatResult.CurrentTeam.Category.Id == amHeat.HeatResults.First().CurrentTeam.Category.Id);
                    // Entries are dropped by count, not by team, so this relies on the filtered
                    // series list starting with exactly the A final swimmers. If the list holds
                    // fewer entries than the A final size, RemoveRange throws ArgumentException.
                    remainingResults.RemoveRange(0, amHeat.HeatResults.Count); //Remove the first ones because of A final
                    listResults.AddRange(remainingResults);
                }

                if (amHeat != null)
                {
                    allHeatResults.Clear();
                    foreach (HeatResult hr in amHeat.HeatResults)
                    {
                        allHeatResults.Add(hr);
                    }

                    allHeatResults.Sort(new Comparison<HeatResult>(Comparer.CompareHeatResultByPerf));

                    Result currentResult = null;
                    for (int i = 0; i < allHeatResults.Count; i++)
                    {
                        Result res = new Result();
                        res.HeatResult = allHeatResults[i];
                        res.IsForfeit = allHeatResults[i].IsForfeit;
                        res.IsDisqualified = allHeatResults[i].IsDisqualified;
                        if (currentResult != null)
                        {
                            if (res.IsForfeit || res.IsDisqualified)
                            {
                                // As in ComputeSwimResultByTimeFinalHeat, a flagged A finalist
                                // after the first entry is put at place 8, whatever the heat size.
                                res.Position = 8;
                            }
                            else if (Comparer.CompareHeatResultByPerf(currentResult.HeatResult, allHeatResults[i]) == 0)
                            {
                                res.Position = currentResult.Position;
                            }
                            else
                            {
                                res.Position = (i + 1);
                            }
                        }
                        else
                        {
                            res.Position = (i+1);
                        }
                        // As in the series, a forfeit is unplaced and scores nothing.
                        if (res.IsForfeit)
                        {
                            res.Position = 0;
                        }
                        if (i <= 15 && res.Position != 0)
                        {
                            res.Point = DataAccessService.Instance.PointByPlace[res.Position - 1];
                        }
                        currentResult = res;
                        listResults.Add(res);
                    }
                }
            }
            return listResults;
        }

        /// <summary>
        /// Entry point for the category ranking. A Series round is ranked per category over all its
        /// heats, a Finales round per category with its A and B finals, and any other round type
        /// returns an empty list.
        /// </summary>
        public static List<Result> ComputeSwimResultByTimeAndCateg(Round round)
        {
            List<Result> listResults = new List<Result>();

            if (round.RoundType == RoundType.Series)
            {
               listResults = ComputeSwimResultByTimeAndCategHeats(round);
            }
            else if (round.RoundType == RoundType.Finales)
            {
                listResults = ComputeSwimResultByTimeAndCategFinal(round);
            }

            return listResults;
        }


        #endregion

        #region Club Results

        /// <summary>
        /// Totals club points over every epreuve in DataAccessService. For epreuves whose name
        /// contains "SERC", each series round is ranked with ComputeResults, and each club adds its
        /// first three results in position order. For the other epreuves, rounds are chosen by type
        /// and scored by the all-category tally, the per-category tally, or both, depending on the
        /// event flags and the epreuve number. A club gains a key as soon as it has a result in a
        /// counted round, even when its total stays 0.
        /// </summary>
        public static Dictionary<Club, int> ComputeClubResult()
        {
            Dictionary<Club, int> result = new Dictionary<Club, int>();
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
            Dictionary<string, Dictionary<string, int>> epreuveResults = new Dictionary<string, Dictionary<string, int>>();
            // Both flags may be set. In that case an epreuve numbered 1 is scored twice below,
            // once overall and once per category, and both amounts are added to the same club
            // total.
            bool categRanked = DataAccessService.Instance.CurrentEvent.IsRankedByCategories;
            bool globalRanked = DataAccessService.Instance.CurrentEvent.IsRankedAllCategories;

            foreach (Epreuve epreuve in epreuves)
            {
                if (!epreuveResults.ContainsKey(epreuve.Name))
                {
                    epreuveResults.Add(epreuve.Name, new Dictionary<string, int>());
                }
                List<Round> rLst = new List<Round>();
                if (epreuve.Name.Contains("SERC"))
                {
                    rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);
                    foreach (Round rs in rLst)
                    {
                        List<Result> allResults = ComputeResults(rs);
                        allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                        Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
                        foreach (Result r in allResults)
                        {
                            // A result belongs to the club of the licensed competitor in the
                            // team's first engagement. Other members of the team are not looked
                            // at.
                            Club currentClub = r.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                            if (!clubResults.ContainsKey(currentClub))
                            {
                                clubResults.Add(currentClub, new List<Result>());
                                clubResults[currentClub].Add(r);
                            }
                            else
                            {
                                clubResults[currentClub].Add(r);
                            }
                        }

                        foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
                        {
                            if (!result.ContainsKey(keyValue.Key))
                            {
                                result.Add(keyValue.Key, 0);
                            }
                            int nb = 0;
                            foreach (Result r in keyValue.Value)
                            {
                                // Only the first three results per club, in the order
                                // CompareResultByPosition gives, add their points. A club with
                                // four results in the round therefore skips its fourth, whatever
                                // that result scored.
                                if (nb < 3)
                                {
                                    result[keyValue.Key] += r.Point;
                                    nb++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Epreuves numbered 1 use their finals only when the event is run by finals,
                    // and their series otherwise. Epreuves numbered above 1 always use their
                    // finals. An epreuve with no round of the chosen type adds nothing.
                    if ((epreuve.Number == 1 && DataAccessService.Instance.CurrentEvent.IsRoundByFinal) || epreuve.Number > 1)
                    {
                        rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Finales);
                    }
                    else
                    {
                        rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);
                    }

                }
                
                if (rLst.Count > 0 && !epreuve.Name.Contains("SERC"))
                {
                    foreach (Round r in rLst)
                    {
                        // The all-category tally runs for epreuves numbered above 1, and for
                        // number 1 when the event is ranked across all categories. The
                        // per-category tally runs only for number 1 in a category-ranked event.
                        if ((epreuve.Number == 1 && globalRanked) || epreuve.Number > 1)
                        {
                            computeClubResultAllCat(r, result);
                        }
                        if (epreuve.Number == 1 && categRanked)
                        {
                            computeClubResultByCat(r, result);
                        }
                    }
                }
            }
            return result;
        }
        
        /// <summary>
        /// Adds this round's club points into dictClubPoint, which the caller owns and keeps across
        /// rounds. Results are sorted by position, and each club adds its first three in that
        /// order. Clubs not yet present start at 0.
        /// </summary>
        private static void computeClubResultAllCat(Round round, Dictionary<Club, int> dictClubPoint)
        {
            // A pool round is ranked here across all categories, even in an event ranked by
            // category, where ComputeResults would rank it by category.
            List<Result> allResults = round.Epreuve.Type == SpecialityType.EauPlate ? ComputeSwimResults(round) : ComputeResults(round);
            allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
            Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
            foreach (Result r in allResults)
            {
                Club currentClub = r.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                if (!clubResults.ContainsKey(currentClub))
                {
                    clubResults.Add(currentClub, new List<Result>());
                    clubResults[currentClub].Add(r);
                }
                else
                {
                    clubResults[currentClub].Add(r);
                }
            }

            foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
            {
                if (!dictClubPoint.ContainsKey(keyValue.Key))
                {
                    dictClubPoint.Add(keyValue.Key, 0);
                }
                int nb = 0;
                foreach (Result r in keyValue.Value)
                {
                    if (nb < 3)
                    {
                        dictClubPoint[keyValue.Key] += r.Point;
                        nb++;
                    }
                }
            }
        }

        /// <summary>
        /// Adds per-category club points for one round to dictClubPoint and returns that same
        /// dictionary. Before scoring, it appends one line per result to a detail file. Every call,
        /// and every repeated run of ComputeClubResult, therefore adds more lines to the same file.
        /// </summary>
        private static Dictionary<Club, int> computeClubResultByCat(Round round, Dictionary<Club, int> dictClubPoint)
        {
            List<Result> allResults = ComputeResults(round);
            allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));

            List<string> detailLines = new List<string>();
            foreach (Result r in allResults)
            {
                // Each line is semicolon separated: place, points, last name, first name, club
                // name, team category name and epreuve name. Lines follow the position order of
                // the sort above.
                string line = r.Position + ";" +
                              r.Point + ";" +
                              r.HeatResult.CurrentTeam.LastName + ";" +
                              r.HeatResult.CurrentTeam.FirstName + ";" +
                              r.HeatResult.CurrentTeam.ClubName + ";" +
                              r.HeatResult.CurrentTeam.Category.Name + ";" +
                              r.HeatResult.Heat.ParentRound.Epreuve.Name;
                detailLines.Add(line);
            }

            // The file sits in XMIDataAccessService's data folder and is named after the current
            // event. The path is joined with a backslash, and the folder is created first if it
            // does not exist.
            string path = XMIDataAccessService.Instance.DataFolder;
            string fileName = "DetailResultatsClub - " + DataAccessService.Instance.CurrentEvent.Name + ".txt";
            DirectoryInfo directory = new DirectoryInfo(path);

            if (!directory.Exists)
            {
                directory.Create();
            }

            // AppendText creates the file when missing and otherwise writes at its end. The using
            // block closes the writer even if a write throws.
            using (StreamWriter sw = File.AppendText( new FileInfo(path + "\\" + fileName).FullName))
            {
                foreach (string s in detailLines)
                {
                    sw.WriteLine(s);
                }
            }

            Dictionary<Club, Dictionary<Category, List<Result>>> clubResults =
                new Dictionary<Club, Dictionary<Category, List<Result>>>();

            foreach (Result r in allResults)
            {
                Dictionary<Category, List<Result>> catList;
                // Results are grouped by club and then by the category of the first engagement's
                // licensed competitor. This category can differ from the team category used for
                // the ranking and the detail line.
                Club currentClub = r.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                if (!clubResults.ContainsKey(currentClub))
                {
                    catList = new Dictionary<Category, List<Result>>();
                    clubResults.Add(currentClub, catList);
                }
                else
                {
                    catList = clubResults[currentClub];
                }
                Category cat = r.HeatResult.CurrentTeam.Engagements.First().Licensed.Category;
                if (!catList.ContainsKey(cat))
                {
                    catList.Add(cat, new List<Result>());
                    catList[cat].Add(r);
                    // Each category list is re-sorted after every insert, so it is already in
                    // position order when points are counted.
                    catList[cat].Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                }
                else
                {
                    catList[cat].Add(r);
                    catList[cat].Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                }
            }

            foreach (KeyValuePair<Club, Dictionary<Category, List<Result>>> keyValue in clubResults)
            {
                int clubPoints = 0;
                foreach (KeyValuePair<Category, List<Result>> listByCat in keyValue.Value)
                {
                    int count = 0;
                    foreach (Result r in listByCat.Value)
                    {
                        // At most three results per category score for a club, and the categories
                        // are summed. A club with four results in one category and two in another
                        // counts five results.
                        if (count < 3)
                        {
                            clubPoints = clubPoints + r.Point;
                            count++;
                        }
                    }
                }

                // Every club with a result in this round ends up in dictClubPoint, with its sum
                // added to whatever earlier rounds gave it.
                if (!dictClubPoint.ContainsKey(keyValue.Key))
                {
                    dictClubPoint.Add(keyValue.Key, clubPoints);
                }
                else
                {
                    dictClubPoint[keyValue.Key] += clubPoints;
                }
            }

            return dictClubPoint;
        }

        /// <summary>
        /// Totals club points for Cotier epreuves only, using series rounds for epreuves whose name
        /// contains "SERC" and finals rounds for the rest. Each round is ranked by ComputeResults
        /// and sorted by position, and every club adds its first three results to the returned
        /// dictionary. Rounds of other speciality types are skipped.
        /// </summary>
        public static Dictionary<Club, int> ComputeClubResultBeach()
        {
            Dictionary<Club, int> result = new Dictionary<Club, int>();
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
            Dictionary<string, Dictionary<string, int>> epreuveResults = new Dictionary<string, Dictionary<string, int>>();

            foreach (Epreuve epreuve in epreuves)
            {
                if (!epreuveResults.ContainsKey(epreuve.Name))
                {
                    epreuveResults.Add(epreuve.Name, new Dictionary<string, int>());
                }
                List<Round> rLst = new List<Round>();
                if (epreuve.Name.Contains("SERC"))
                {
                    rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);
                }
                else
                {
                    rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Finales);
                }

                if (rLst.Count > 0 )
                {
                    foreach (Round r in rLst)
                    {
                        
                        if(r.Epreuve.Type == SpecialityType.Cotier)
                        {
                            List<Result> allResults = ComputeResults(r);
                            allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                            Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
                            foreach (Result res in allResults)
                            {
                                Club currentClub = res.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                                if (!clubResults.ContainsKey(currentClub))
                                {
                                    clubResults.Add(currentClub, new List<Result>());
                                    clubResults[currentClub].Add(res);
                                }
                                else
                                {
                                    clubResults[currentClub].Add(res);
                                }
                            }

                            foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
                            {
                                if (!result.ContainsKey(keyValue.Key))
                                {
                                    result.Add(keyValue.Key, 0);
                                }
                                int nb = 0;
                                foreach (Result res in keyValue.Value)
                                {
                                    if (nb < 3)
                                    {
                                        result[keyValue.Key] += res.Point;
                                        nb++;
                                    }
                                }
                            }

                            foreach (KeyValuePair<Club, int> keyVal in result)
                            {
                                if (!epreuveResults[epreuve.Name].ContainsKey(keyVal.Key.Name))
                                {
                                    epreuveResults[epreuve.Name].Add(keyVal.Key.Name, keyVal.Value);
                                }
                                else
                                {
                                    epreuveResults[epreuve.Name][keyVal.Key.Name] += keyVal.Value;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Applies the same tally as ComputeClubResultBeach, restricted to EauPlate epreuves.
        /// Through ComputeResults, a pool round numbered 1 in a category-ranked event comes back
        /// with places that restart in every category. A club's first three are then taken across
        /// all categories together.
        /// </summary>
        public static Dictionary<Club, int> ComputeClubResultPool()
        {
            Dictionary<Club, int> result = new Dictionary<Club, int>();
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
            Dictionary<string, Dictionary<string, int>> epreuveResults = new Dictionary<string, Dictionary<string, int>>();

            foreach (Epreuve epreuve in epreuves)
            {
                if (!epreuveResults.ContainsKey(epreuve.Name))
                {
                    epreuveResults.Add(epreuve.Name, new Dictionary<string, int>());
                }
                List<Round> rLst = new List<Round>();
                if (epreuve.Name.Contains("SERC"))
                {
                    rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);
                }
                else
                {
                    rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Finales);
                }

                if (rLst.Count > 0)
                {
                    foreach (Round r in rLst)
                    {
                        if (r.Epreuve.Type == SpecialityType.EauPlate)
                        {
                            List<Result> allResults = ComputeResults(r);
                            allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                            Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
                            foreach (Result res in allResults)
                            {
                                Club currentClub = res.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                                if (!clubResults.ContainsKey(currentClub))
                                {
                                    clubResults.Add(currentClub, new List<Result>());
                                    clubResults[currentClub].Add(res);
                                }
                                else
                                {
                                    clubResults[currentClub].Add(res);
                                }
                            }

                            foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
                            {
                                if (!result.ContainsKey(keyValue.Key))
                                {
                                    result.Add(keyValue.Key, 0);
                                }
                                int nb = 0;
                                foreach (Result res in keyValue.Value)
                                {
                                    if (nb < 3)
                                    {
                                        result[keyValue.Key] += res.Point;
                                        nb++;
                                    }
                                }
                            }

                            foreach (KeyValuePair<Club, int> keyVal in result)
                            {
                                if (!epreuveResults[epreuve.Name].ContainsKey(keyVal.Key.Name))
                                {
                                    epreuveResults[epreuve.Name].Add(keyVal.Key.Name, keyVal.Value);
                                }
                                else
                                {
                                    epreuveResults[epreuve.Name][keyVal.Key.Name] += keyVal.Value;
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Totals club points from the series rounds of EauPlate epreuves only, so finals rounds
        /// never count here. For epreuves numbered 1, results are split by the category of the
        /// first engagement's licensed competitor, and each club keeps its first three per
        /// category. For other numbers, each club keeps its first three over the whole round.
        /// </summary>
        public static Dictionary<Club, int> ComputeClubResultMaster()
        {
            Dictionary<Club, int> result = new Dictionary<Club, int>();
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
            Dictionary<string, Dictionary<string, int>> epreuveResults = new Dictionary<string, Dictionary<string, int>>();

            foreach (Epreuve epreuve in epreuves)
            {
                if (!epreuveResults.ContainsKey(epreuve.Name))
                {
                    epreuveResults.Add(epreuve.Name, new Dictionary<string, int>());
                }

                if (epreuve.Type == SpecialityType.EauPlate)
                {
                    List<Round> rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);

                    if (rLst.Count > 0)
                    {
                        foreach (Round r in rLst)
                        {
                            // The places are whatever ComputeResults returns for the round. The
                            // category split below only regroups them for the three-per-category
                            // limit.
                            List<Result> allResults = ComputeResults(r);
                            if (epreuve.Number == 1)
                            {
                                Dictionary<Category, List<Result>> resByCateg = new Dictionary<Category, List<Result>>();
                                foreach (Result res in allResults)
                                {
                                    Category cat = res.HeatResult.CurrentTeam.Engagements.First().Licensed.Category;
                                    if (!resByCateg.ContainsKey(cat))
                                    {
                                        resByCateg.Add(cat, new List<Result>());
                                    }
                                    resByCateg[cat].Add(res);
                                }

                                foreach (KeyValuePair<Category, List<Result>> keyValC in resByCateg)
                                {
                                    // Sorting inside each category makes "first three" mean the
                                    // three best-placed results of that club in that category, in
                                    // the order CompareResultByPosition gives.
                                    keyValC.Value.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                                    Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
                                    foreach (Result res in keyValC.Value)
                                    {
                                        Club currentClub = res.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                                        if (!clubResults.ContainsKey(currentClub))
                                        {
                                            clubResults.Add(currentClub, new List<Result>());
                                            clubResults[currentClub].Add(res);
                                        }
                                        else
                                        {
                                            clubResults[currentClub].Add(res);
                                        }
                                    }

                                    foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
                                    {
                                        if (!result.ContainsKey(keyValue.Key))
                                        {
                                            result.Add(keyValue.Key, 0);
                                        }
                                        int nb = 0;
                                        foreach (Result res in keyValue.Value)
                                        {
                                            if (nb < 3)
                                            {
                                                result[keyValue.Key] += res.Point;
                                                nb++;
                                            }
                                        }
                                    }

                                    foreach (KeyValuePair<Club, int> keyVal in result)
                                    {
                                        if (!epreuveResults[epreuve.Name].ContainsKey(keyVal.Key.Name))
                                        {
                                            epreuveResults[epreuve.Name].Add(keyVal.Key.Name, keyVal.Value);
                                        }
                                        else
                                        {
                                            epreuveResults[epreuve.Name][keyVal.Key.Name] += keyVal.Value;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // The round is ranked again here, and this new list replaces the
                                // one computed above before sorting.
                                allResults = ComputeResults(r);
                                allResults.Sort(new Comparison<Result>(Comparer.CompareResultByPosition));
                                Dictionary<Club, List<Result>> clubResults = new Dictionary<Club, List<Result>>();
                                foreach (Result res in allResults)
                                {
                                    Club currentClub = res.HeatResult.CurrentTeam.Engagements.First().Licensed.Club;
                                    if (!clubResults.ContainsKey(currentClub))
                                    {
                                        clubResults.Add(currentClub, new List<Result>());
                                        clubResults[currentClub].Add(res);
                                    }
                                    else
                                    {
                                        clubResults[currentClub].Add(res);
                                    }
                                }

                                foreach (KeyValuePair<Club, List<Result>> keyValue in clubResults)
                                {
                                    if (!result.ContainsKey(keyValue.Key))
                                    {
                                        result.Add(keyValue.Key, 0);
                                    }
                                    int nb = 0;
                                    foreach (Result res in keyValue.Value)
                                    {
                                        if (nb < 3)
                                        {
                                            result[keyValue.Key] += res.Point;
                                            nb++;
                                        }
                                    }
                                }

                                foreach (KeyValuePair<Club, int> keyVal in result)
                                {
                                    if (!epreuveResults[epreuve.Name].ContainsKey(keyVal.Key.Name))
                                    {
                                        epreuveResults[epreuve.Name].Add(keyVal.Key.Name, keyVal.Value);
                                    }
                                    else
                                    {
                                        epreuveResults[epreuve.Name][keyVal.Key.Name] += keyVal.Value;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Licensed Result

        /// <summary>
        /// Sums points per licensed competitor over epreuves numbered 1 only. Finals are used when
        /// the event is run by finals, and series otherwise. Every result counts, with no
        /// three-result limit, and the key is the licensed entry of the team's first engagement. A
        /// competitor appearing in several epreuves gets the sum of all of them.
        /// </summary>
        public static Dictionary<Licensed, int> ComputeLicensedResult()
        {
            Dictionary<Licensed, int> result = new Dictionary<Licensed, int>();
            List<Epreuve> epreuves = DataAccessService.Instance.Epreuves.ToList();
            RoundType rType = RoundType.Series;
            if (DataAccessService.Instance.CurrentEvent.IsRoundByFinal)
            {
                rType = RoundType.Finales;
            }

            foreach (Epreuve epreuve in epreuves)
            {
                // The Number test is on each round's own epreuve, so rounds of epreuves numbered
                // above 1 are filtered out here and add nothing.
                List<Round> rLst = epreuve.Rounds.ToList().FindAll(r => r.RoundType == rType && r.Epreuve.Number == 1);

                if (rLst.Count > 0)
                {
                    foreach (Round r in rLst)
                    {
                        foreach (Result res in ComputeResults(r))
                        {

                            // Indexing Engagements[0] requires every team to have at least one
                            // engagement; the first competitor takes all of the team's points.
                            Licensed currentLic = res.HeatResult.CurrentTeam.Engagements[0].Licensed;
                            if (!result.ContainsKey(currentLic))
                            {
                                result.Add(currentLic, res.Point);
                            }
                            else
                            {
                                result[currentLic] += res.Point;
                            }
                        }
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
