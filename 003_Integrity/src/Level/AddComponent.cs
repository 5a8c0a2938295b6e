/*
 * Callback type taking a LevelItem and a Screen and returning nothing.
 */
using IntegrityLevel;
using Integrity.Screen;

namespace Integrity.Level
{
    public delegate void AddComponent(LevelItem levelItem, Screen.Screen screen);
}
