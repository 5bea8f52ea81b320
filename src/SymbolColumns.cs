using System.Collections.Generic;
using System.Linq;
using Engine;

namespace Collapsing
{
    /// <summary>
    /// The symbols that enter the board at one step, per column, from the bottom up: the whole
    /// board at the first step, the refill at the later ones.
    /// </summary>
    public class SymbolColumns
    {
        public SymbolColumns(int width, IEnumerable<Symbol> entered)
        {
            Columns = Enumerable.Range(0, width).Select(x => new List<Symbol>()).ToArray();
            foreach (var symbol in entered)
            {
                Columns[symbol.X].Add(symbol);
            }
        }

        public List<Symbol>[] Columns { get; private set; }

        public string Print()
        {
            return string.Join("\n", Columns.Select((column, x) =>
                x + ": " + string.Join(" ", column.Select(s => s.Config == null ? "_" : s.Config.Name))));
        }
    }
}
