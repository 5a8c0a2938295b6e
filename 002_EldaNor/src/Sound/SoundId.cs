/*
 * Maps sound cues to integer ids. Sounds3D holds 72 cue names, and each static int below is the
 * index of one entry, so Sounds3D[THROW2] yields "Throw2". The ids run from 0 to 71 in the same
 * order as the array, so inserting or reordering a name shifts every later index, and all later
 * constants must be renumbered together.
 */
using System;

namespace EldaNor.Sound
{
    public class SoundId
    {
        /// <summary>
        /// The constructor does nothing, since every member is static and is read through the type
        /// itself.
        /// </summary>
        public SoundId()
        {
        }

        /// <summary>
        /// The declared size of 72 must equal the number of initializers or the array will not
        /// compile, so adding a cue means raising this count and adding its index constant. Names
        /// are tied to ids only by position.
        /// </summary>
        public static String[] Sounds3D = new string[72] {
            "Explosion1", "Explosion2", "Explosion3", 
            "Applause", "PowerUp", "GiftSpawn", "Throw1", "Throw2", "Throw3",
            "SpawnFromBarracks", "SwitchToSkunk", "SwitchToSpice", 
            "StartMaleSpice1", "StartMaleSpice2", "StartMaleSpice3", "StartMaleSpice4",
            "StartMaleSkunk1", "StartMaleSkunk2", "StartMaleSkunk3", "StartMaleSkunk4",
            "StartFemaleSpice1", "StartFemaleSpice2", "StartFemaleSpice3", "StartFemaleSpice4",
            "StartFemaleSkunk1", "StartFemaleSkunk2", "StartFemaleSkunk3", "StartFemaleSkunk4",
            "EnemySpottedMaleSpice1", "EnemySpottedMaleSpice2", "EnemySpottedMaleSpice3", "EnemySpottedMaleSpice4",
            "EnemySpottedMaleSkunk1", "EnemySpottedMaleSkunk2", "EnemySpottedMaleSkunk3", "EnemySpottedMaleSkunk4",
            "EnemySpottedFemaleSpice1", "EnemySpottedFemaleSpice2", "EnemySpottedFemaleSpice3", "EnemySpottedFemaleSpice4",
            "EnemySpottedFemaleSkunk1", "EnemySpottedFemaleSkunk2", "EnemySpottedFemaleSkunk3", "EnemySpottedFemaleSkunk4", 
            "FaintMaleSpice1", "FaintMaleSpice2", "FaintMaleSpice3", "FaintMaleSpice4",
            "FaintMaleSkunk1", "FaintMaleSkunk2", "FaintMaleSkunk3", "FaintMaleSkunk4",
            "FaintFemaleSpice1", "FaintFemaleSpice2", "FaintFemaleSpice3", "FaintFemaleSpice4",
            "FaintFemaleSkunk1", "FaintFemaleSkunk2", "FaintFemaleSkunk3", "FaintFemaleSkunk4",
            "CelebrationMaleSpice1", "CelebrationMaleSpice2","CelebrationMaleSpice3",
            "CelebrationMaleSkunk1", "CelebrationMaleSkunk2", "CelebrationMaleSkunk3",
            "CelebrationFemaleSpice1", "CelebrationFemaleSpice2", "CelebrationSpiceFemale3",
            "CelebrationSkunkFemale1", "CelebrationSkunkFemale2", "CelebrationSkunkFemale3"
        };


        public static int EXPLOSION1 = 0;
         public static int EXPLOSION2 = 1;
         public static int EXPLOSION3 = 2;
        
         /// <summary>
         /// EXIT_SPAWN indexes entry 3, which holds "Applause". The array, not the constant's name,
         /// decides which cue plays.
         /// </summary>
         public static int EXIT_SPAWN = 3;
         public static int POWER_UP = 4;
         public static int GIFT_SPAWN = 5;

         public static int THROW1 = 6;
         public static int THROW2 = 7;
         public static int THROW3 = 8;
         public static int SPAWN_FROM_BARRACKS = 9;
         public static int SWITCH_TO_SKUNK = 10;
         public static int SWITCH_TO_SPICE = 11;
         /// <summary>
         /// Start, enemy-spotted and faint lines each take sixteen slots in the order male spice,
         /// male skunk, female spice, female skunk, with four variants apiece. An id is therefore
         /// base + 4 * group + (variant - 1); for example, START_FEMALE_SKUNK2 is 12 + 4 * 3 + 1 =
         /// 25.
         /// </summary>
         public static int START_MALE_SPICE1 = 12;
         public static int START_MALE_SPICE2 = 13;
         public static int START_MALE_SPICE3 = 14;
         public static int START_MALE_SPICE4 = 15;
         public static int START_MALE_SKUNK1 = 16;
         public static int START_MALE_SKUNK2 = 17;
         public static int START_MALE_SKUNK3 = 18;
         public static int START_MALE_SKUNK4 = 19;
         public static int START_FEMALE_SPICE1 = 20;
         public static int START_FEMALE_SPICE2 = 21;
         public static int START_FEMALE_SPICE3 = 22;
         public static int START_FEMALE_SPICE4 = 23;
         public static int START_FEMALE_SKUNK1 = 24;
         public static int START_FEMALE_SKUNK2 = 25;
         public static int START_FEMALE_SKUNK3 = 26;
         public static int START_FEMALE_SKUNK4 = 27;
         /// <summary>
         /// Enemy-spotted lines begin at 28, right after the sixteen start lines (12 + 16).
         /// </summary>
         public static int ENEMY_SPOTTED_MALE_SPICE1 = 28;
         public static int ENEMY_SPOTTED_MALE_SPICE2 = 29;
         public static int ENEMY_SPOTTED_MALE_SPICE3 = 30;
         public static int ENEMY_SPOTTED_MALE_SPICE4 = 31;
         public static int ENEMY_SPOTTED_MALE_SKUNK1 = 32;
         public static int ENEMY_SPOTTED_MALE_SKUNK2 = 33;
         public static int ENEMY_SPOTTED_MALE_SKUNK3 = 34;
         public static int ENEMY_SPOTTED_MALE_SKUNK4 = 35;
         public static int ENEMY_SPOTTED_FEMALE_SPICE1 = 36;
         public static int ENEMY_SPOTTED_FEMALE_SPICE2 = 37;
         public static int ENEMY_SPOTTED_FEMALE_SPICE3 = 38;
         public static int ENEMY_SPOTTED_FEMALE_SPICE4 = 39;
         public static int ENEMY_SPOTTED_FEMALE_SKUNK1 = 40;
         public static int ENEMY_SPOTTED_FEMALE_SKUNK2 = 41;
         public static int ENEMY_SPOTTED_FEMALE_SKUNK3 = 42;
         public static int ENEMY_SPOTTED_FEMALE_SKUNK4 = 43;
         /// <summary>
         /// Faint lines begin at 44, which is 28 + 16.
         /// </summary>
         public static int FAINT_MALE_SPICE1 = 44;
         public static int FAINT_MALE_SPICE2 = 45;
         public static int FAINT_MALE_SPICE3 = 46;
         public static int FAINT_MALE_SPICE4 = 47;
         public static int FAINT_MALE_SKUNK1 = 48;
         public static int FAINT_MALE_SKUNK2 = 49;
         public static int FAINT_MALE_SKUNK3 = 50;
         public static int FAINT_MALE_SKUNK4 = 51;
         public static int FAINT_FEMALE_SPICE1 = 52;
         public static int FAINT_FEMALE_SPICE2 = 53;
         public static int FAINT_FEMALE_SPICE3 = 54;
         public static int FAINT_FEMALE_SPICE4 = 55;
         public static int FAINT_FEMALE_SKUNK1 = 56;
         public static int FAINT_FEMALE_SKUNK2 = 57;
         public static int FAINT_FEMALE_SKUNK3 = 58;
         public static int FAINT_FEMALE_SKUNK4 = 59;
         /// <summary>
         /// Celebration lines have only three variants per group, so an id here is 60 + 3 * group +
         /// (variant - 1); for example, CEL_FEMALE_SPICE2 is 60 + 3 * 2 + 1 = 67.
         /// </summary>
         public static int CEL_MALE_SPICE1 = 60;
         public static int CEL_MALE_SPICE2 = 61;
         public static int CEL_MALE_SPICE3 = 62;
         public static int CEL_MALE_SKUNK1 = 63;
         public static int CEL_MALE_SKUNK2 = 64;
         public static int CEL_MALE_SKUNK3 = 65;
         public static int CEL_FEMALE_SPICE1 = 66;
         /// <summary>
         /// From index 68 on, the array names put team before gender, as in
         /// "CelebrationSpiceFemale3" and "CelebrationSkunkFemale1", so any lookup by text must use
         /// that spelling.
         /// </summary>
         public static int CEL_FEMALE_SPICE2 = 67;
         public static int CEL_FEMALE_SPICE3 = 68;
         public static int CEL_FEMALE_SKUNK1 = 69;
         public static int CEL_FEMALE_SKUNK2 = 70;
         public static int CEL_FEMALE_SKUNK3 = 71;
    }
}
