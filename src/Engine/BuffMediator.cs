using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    /// <summary>
    /// The buffs on a grid's cells, at most one a cell.
    /// </summary>
    public class BuffMediator
    {
        public BuffMediator()
        {
            Buffs = new List<CellBuff>();
        }

        public List<CellBuff> Buffs { get; private set; }

        /// <summary>
        /// Puts the buff on its cell, in place of any buff already there.
        /// </summary>
        internal void Add(CellBuff buff)
        {
            Buffs.RemoveAll(b => b.Position.Equals(buff.Position));
            Buffs.Add(buff);
        }

        public BuffMediator Clone()
        {
            var clone = new BuffMediator();
            clone.Buffs.AddRange(Buffs.Select(b => new CellBuff(b.Position, b.SpinsLeft)));
            return clone;
        }

        /// <summary>
        /// Counts one spin off every buff and removes and returns those with none left.
        /// </summary>
        public List<CellBuff> UpdateAndExpire()
        {
            foreach (var buff in Buffs)
            {
                buff.SpinsLeft--;
            }

            var expired = Buffs.Where(b => b.SpinsLeft <= 0).ToList();
            Buffs.RemoveAll(b => b.SpinsLeft <= 0);
            return expired;
        }
    }
}
