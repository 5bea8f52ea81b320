/*
 * Holds one machine's betting settings, which resource is bet and how many credits, plus its buff
 * mediator and data accumulator. Each of these can be replaced through its property.
 */
using Engine;

namespace Collapsing
{
    public class MachineState
    {
        private string _state;

        private Resource betResource;

        private double creditsBet;

        private BuffMediator buffs;

        private DataAccumulator data;
        
        /// <summary>
        /// A new state bets one unit of a resource named Credits at a credit bet of 1, with new
        /// helper objects.
        /// </summary>
        public MachineState()
        {
            BetResource = new Resource {Name = "Credits", Count = 1};
            CreditsBet = 1;
            Data = new DataAccumulator();
            Buffs = new BuffMediator();
        }

        public Resource BetResource
        {
            get { return betResource; }
            set { betResource = value; }
        }

        public double CreditsBet
        {
            get { return creditsBet; }
            set { creditsBet = value; }
        }

        public BuffMediator Buffs { get { return buffs; } set { buffs = value; } }

        public DataAccumulator Data { get { return data; } set { data = value; } }
    }
}
