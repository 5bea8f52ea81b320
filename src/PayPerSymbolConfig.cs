using System;
using System.Collections.Generic;

namespace Collapsing
{
    public class PayPerSymbolConfig
    {
        /// <summary>
        /// Score per symbol by cascade level: entry i is level i + 1, and levels past the end
        /// take the last entry.
        /// </summary>
        public List<double> MatchScores { get; set; }

        public double GetScoreForMatches(int matches)
        {
            return MatchScores[Math.Max(0, Math.Min(matches, MatchScores.Count) - 1)];
        }
    }
}
