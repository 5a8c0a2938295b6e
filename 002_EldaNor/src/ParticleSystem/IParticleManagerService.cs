/*
 * Adds count particles of the given type at a position passed by reference.
 */
using Microsoft.Xna.Framework;

namespace EldaNor.ParticleSystem
{
	public interface IParticleManagerService
	{
		void AddParticle(int type,int count,ref Vector3 position);
	}
}
