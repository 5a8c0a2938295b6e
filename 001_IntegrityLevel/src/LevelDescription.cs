/*
 * Describes a level as a list of LevelItem entries; LevelPlaceholder declares no members.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace IntegrityLevel
{
    public class LevelDescription
    {
        public List<LevelItem> Items = new List<LevelItem>();
    }

    public class LevelPlaceholder
    {
    }
}
