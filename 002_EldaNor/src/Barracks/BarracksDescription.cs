/*
 * Holds the settings a barracks carries from stage to stage: its two textures, a spawn interval,
 * the grunt description it produces and, only for a team with a player, a player description. Copy
 * takes values from another description, InitFirstStage builds fresh nested descriptions for the
 * first stage, and UpdateNextStage passes one level-up to the base and to each nested description.
 */
using EldaNor.CommonDescription;
using EldaNor.Grunt;
using EldaNor.GameScreen;
using Integrity.Component;
using EldaNor.Player;

namespace EldaNor.Barracks
{
	public class BarracksDescription : EldaNor.CommonDescription.CommonDescription
	{		
		/// <summary>
		/// Set in the constructor and again in InitFirstStage, so Copy and UpdateNextStage can call
		/// into it without a null check.
		/// </summary>
		public GruntDescription GruntDescription;
		/// <summary>
		/// Stays null for a team without a player; Copy and UpdateNextStage both check for that.
		/// </summary>
		public PlayerDescription PlayerDescription;
		
		public string BarracksTexture;
		public string OpposingBarracksTexture;
		
		/// <summary>
		/// Seconds as a float; InitFirstStage sets it back to the same 2.5.
		/// </summary>
		public float SpawnTime = 2.5f;     
        
        public BarracksDescription()
        {
            GruntDescription = new GruntDescription();
        }
        
        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);            
            var desc = (BarracksDescription)id;
            
            // Copies into this object's own grunt description instead of taking the source's
            // reference.
            GruntDescription.Copy(desc.GruntDescription);
            // When the source has no player description, any one already held here is kept
            // unchanged.
            if(desc.PlayerDescription != null)
            {
            	PlayerDescription = new PlayerDescription();
            	PlayerDescription.Copy(desc.PlayerDescription);
            }
            
            BarracksTexture = desc.BarracksTexture;
            OpposingBarracksTexture = desc.OpposingBarracksTexture;
        }
        
        public void InitFirstStage(int ti, bool playerOnTeam)
        {
        	// The inherited single-argument setup runs first; the nested descriptions are then
        	// rebuilt from the same team index.
        	InitFirstStage(ti);
        	GruntDescription = new GruntDescription();
        	GruntDescription.InitFirstStage(ti);
        	SpawnTime = 2.5f;
        	// With playerOnTeam false, PlayerDescription is left as it was.
        	if(playerOnTeam)
        	{
        		PlayerDescription = new PlayerDescription();
        		PlayerDescription.InitFirstStage(ti);
        	}
        }
        
        public override void UpdateNextStage(LevelUpDescription lud)
        {
            base.UpdateNextStage(lud);

            GruntDescription.UpdateNextStage(lud);
            if(PlayerDescription != null)
            {
            	PlayerDescription.UpdateNextStage(lud);
            }
        }  
	}
}
