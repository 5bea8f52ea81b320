/*
 * Contract for a game outcome that exposes the Resource tied to its bet.
 */
using Engine;

namespace Collapsing
{
    public interface IGameResult
    {
        Resource BetResource { get; }
    }
}
