/*
 * Contract for running one game from a machine state and a user.
 */
using Engine;

namespace Collapsing
{
    public interface IMachineGame
    {
        IGameResult Execute(MachineState machineState, User user);
    }
}
