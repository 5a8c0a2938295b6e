/*
 * Stage data: member limits, the latest enemy position per team (the getter returns whether one
 * exists) and random map positions.
 */
using Microsoft.Xna.Framework;

namespace EldaNor.Stage
{
	public interface IStageService
	{
		int			MaxStageMembers{get;}
		int			CurrentStageMembers {get;}
		StageDescription	StageDescription{get;}

		void SetLatestEnemyPosition(int teamId,Vector3 position);
		bool GetLatestEnemyPosition(int teamId, out Vector3 position);
		bool HaveLatestEnemyPosition(int teamId);

		void GetRandomMapPosition(out Vector3 position);
	}
}
