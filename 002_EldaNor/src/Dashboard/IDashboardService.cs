/*
 * Contract for dashboard state: per-team member counts and order flags keyed by team id, health
 * bindings for map components, the exit and power-up displays, the list of visible components and
 * stage-complete listeners registered as StateChange callbacks.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Integrity.Component;
using Integrity.Utils;

using EldaNor.Player;

namespace EldaNor.Dashboard
{
	public interface IDashboardService
	{
		void IncrementTeamCount(int teamId);
		void DecrementTeamCount(int teamId);
		int GetTeamCount(int teamId);

		void SetTeamOrder(int teamId,bool order);
		bool GetTeamOrder(int teamId);

		int Count {get;}
		
		void SetPlayerService(IPlayerService playerService);
		void AddHealthBinding(MapComponent mapComponent);
		void RemoveHealthBinding(MapComponent mapComponent);
		List<MapComponent> VisibleComponents();
		void ShowExit(MapComponent mc);
		void PowerUpName(string name);

		void AddStageCompleteListener(StateChange sc);
	}
}
