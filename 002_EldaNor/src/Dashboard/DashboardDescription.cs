/*
 * Describes the dashboard's two target-reticle texture names and a nested stage-exit description,
 * and copies all three from another instance.
 */
using Integrity.Component;
using Microsoft.Xna.Framework.Graphics;
using EldaNor.StageExit;

namespace EldaNor.Dashboard
{
	public class DashboardDescription : IntegrityDescription
	{
		public string TargetReticleSpiceTextureName;

		public string TargetReticleSkunkTextureName;

		public StageExitDescription StageExitDescription;

		/// <summary>
		/// The nested description is created up front so that Copy can fill it in place and never
		/// needs to replace it.
		/// </summary>
		public DashboardDescription()
		{
			StageExitDescription = new StageExitDescription();
		}

		/// <summary>
		/// The argument must be a DashboardDescription, or the cast throws. The stage-exit data is
		/// copied into this instance's own object, not shared by reference.
		/// </summary>
		public override void Copy( IntegrityDescription id )
		{
			base.Copy( id );
			DashboardDescription description = (DashboardDescription)id;
			TargetReticleSpiceTextureName = description.TargetReticleSpiceTextureName;
			TargetReticleSkunkTextureName = description.TargetReticleSkunkTextureName;
			StageExitDescription.Copy( description.StageExitDescription );
		}
	}
}
