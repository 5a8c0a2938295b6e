/*
 * Describes a team's id and its barracks, turret and level-up sub-descriptions. InitFirstStage
 * builds them for the first stage, and UpdateNextStage advances barracks and turret with a
 * level-up description.
 */
using Integrity.Component;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.Barracks;
using EldaNor.CommonDescription;
using EldaNor.GameScreen;
using EldaNor.Turret;

namespace EldaNor.Team
{
	public class TeamDescription : IntegrityDescription
	{
		public int TeamId;

		public BarracksDescription BarracksDescription;

		public TurretDescription TurretDescription;

		public LevelUpDescription LevelUpDescription;

		/// <summary>
		/// Copies TeamId and the barracks content into this instance's existing
		/// BarracksDescription, so that object must already exist, for example from InitFirstStage.
		/// </summary>
		public override void Copy( IntegrityDescription id )
		{
			base.Copy( id );
			TeamDescription teamDescription = (TeamDescription)id;
			TeamId = teamDescription.TeamId;
			BarracksDescription.Copy( teamDescription.BarracksDescription );
		}

		/// <summary>
		/// Creates fresh sub-descriptions for team ti. UpdateNextStage depends on this having run,
		/// since the barracks and turret descriptions start out null.
		/// </summary>
		public void InitFirstStage( int ti, bool playerOnTeam )
		{
			TeamId = ti;
			BarracksDescription = new BarracksDescription();
			BarracksDescription.InitFirstStage( ti, playerOnTeam );
			TurretDescription = new TurretDescription();
			TurretDescription.InitFirstStage( ti, playerOnTeam );
			LevelUpDescription = new LevelUpDescription();
		}

		public void UpdateNextStage( LevelUpDescription lud )
		{
			BarracksDescription.UpdateNextStage( lud );
			TurretDescription.UpdateNextStage( lud );
		}
	}
}
