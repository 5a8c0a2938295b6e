/*
 * Read-only view of the player: position, description, world-space bone matrices and a followable
 * handle.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;


using Integrity.Utils;

namespace EldaNor.Player
{
	public interface IPlayerService
	{
		Vector3			Position {get;}
		PlayerDescription	PlayerDescription {get;}
		List<Matrix>		BonesWorldSpace {get;}

		IFollowable		IFollowable {get;}
	}
}
