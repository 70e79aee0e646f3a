/*
 * Contract for objects that are advanced by elapsed time on each tick.
 */
using System;

namespace SoundValleyLibrary.Common.Interfaces
{
    public interface IUpdatable
    {
        void Update(Double deltaTime);
    }
}
