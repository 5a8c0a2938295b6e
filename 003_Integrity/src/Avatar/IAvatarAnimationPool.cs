/*
 * Contract for getting an animation player from a content asset name.
 */
using Integrity.GameMap;

using Integrity.Work;

namespace Integrity.Avatar
{
    public interface IAvatarAnimationPool
    {
        CustomAvatarAnimationPlayer CreateAnimation(string name);
    }
}
