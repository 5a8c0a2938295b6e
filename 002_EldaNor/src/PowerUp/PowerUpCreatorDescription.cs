using System;
using Integrity.Component;
using Integrity.Utils;
using Microsoft.Xna.Framework;

namespace EldaNor.PowerUp
{
    //This class is meant to be a PowerUp generator.  The generator keeps track
    //of how many power cubes can be generated, and the frequency for
    //which tehy are generated.
    //the power up creator description will contain the descriptions of each power up type.

    public class PowerUpCreatorDescription : IntegrityDescription
    {
        /// <summary>
        /// FrequencyMin and FrequencyMax default to 10 and 30; FrequencyMin is meant to stay at or
        /// below FrequencyMax.
        /// </summary>
        public float FrequencyMin;
        public float FrequencyMax;

        public PowerUpDescription HealthPowerUp;
        public PowerUpDescription SpeedPowerUp;
        public PowerUpDescription DamagePowerUp;

        /// <summary>
        /// Defaults to 2.
        /// </summary>
        public int PowerUpLimit;
        
        public PowerUpCreatorDescription()
        {
            PowerUpLimit = 2;

            FrequencyMin = 10.0f;
            FrequencyMax = 30.0f;

            HealthPowerUp = new PowerUpDescription();
            // A translation of zero yields the identity matrix; the position is expected to be set
            // later.
            HealthPowerUp.World = Matrix.CreateTranslation(Vector3.Zero);
            HealthPowerUp.Type = PowerUpDescription.TYPE_HEALTH;
            // A multiplier of 1.05 is a 5% increase.
            HealthPowerUp.Multiplier = 1.05f;

            SpeedPowerUp = new PowerUpDescription();
            SpeedPowerUp.World = Matrix.CreateTranslation(Vector3.Zero);
            SpeedPowerUp.Type = PowerUpDescription.TYPE_SPEED;
            SpeedPowerUp.Multiplier = 1.05f;

            DamagePowerUp = new PowerUpDescription();
            DamagePowerUp.World = Matrix.CreateTranslation(Vector3.Zero);
            DamagePowerUp.Type = PowerUpDescription.TYPE_DAMAGE;
            DamagePowerUp.Multiplier = 1.05f;
        }

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);

            PowerUpCreatorDescription pucd = (PowerUpCreatorDescription)id;

            this.FrequencyMin = pucd.FrequencyMin;
            this.FrequencyMax = pucd.FrequencyMax;
            this.PowerUpLimit = pucd.PowerUpLimit;

            // Copies into this object's existing power-up descriptions, so those must not be null.
            this.HealthPowerUp.Copy(pucd.HealthPowerUp);
            this.SpeedPowerUp.Copy(pucd.SpeedPowerUp);
            this.DamagePowerUp.Copy(pucd.DamagePowerUp);
        }



     }
}
