/*
 * Serializable description of stage progress: the level name, the stage number within that level,
 * the member cap, and one team description for each side. InitToFirstStage sets the starting
 * values, UpdateNextStage advances them, and Copy takes every field from another StageDescription.
 */
using System;
using Integrity.Component;
using EldaNor.Team;

namespace EldaNor.Stage
{
    [Serializable()]
    public class StageDescription : IntegrityDescription
    {
        public string LevelName;
        public int StageNumber;
        public int MaxStageMembers;
        public bool PlayerOnSpiceTeam;
        public TeamDescription SkunkTeamDescription;
        public TeamDescription SpiceTeamDescription;

        public override void Copy(IntegrityDescription id)
        {
            base.Copy(id);
            // Throws InvalidCastException if the argument is not a StageDescription.
            StageDescription stageDescription = (StageDescription)id;
            LevelName = stageDescription.LevelName;
            StageNumber = stageDescription.StageNumber;
            MaxStageMembers = stageDescription.MaxStageMembers;
            SkunkTeamDescription = stageDescription.SkunkTeamDescription;
            SpiceTeamDescription = stageDescription.SpiceTeamDescription;
            PlayerOnSpiceTeam = stageDescription.PlayerOnSpiceTeam;
        }

        public void InitToFirstStage(bool playerOnSpiceTeam)
        {
            PlayerOnSpiceTeam = playerOnSpiceTeam;
            LevelName = "Matterhorn";
            StageNumber = 1;
            MaxStageMembers = 5;
            SkunkTeamDescription = new TeamDescription();
            SkunkTeamDescription.TeamId = EldaNor.CommonDescription.CommonDescription.TEAM_SKUNK;
            // Exactly one of the two teams is initialised as the player's team: skunk gets the
            // negated flag and spice gets the flag itself.
            SkunkTeamDescription.InitFirstStage(EldaNor.CommonDescription.CommonDescription.TEAM_SKUNK, !playerOnSpiceTeam);
            SpiceTeamDescription = new TeamDescription();
            SpiceTeamDescription.TeamId = EldaNor.CommonDescription.CommonDescription.TEAM_SPICE;
            SpiceTeamDescription.InitFirstStage(EldaNor.CommonDescription.CommonDescription.TEAM_SPICE, playerOnSpiceTeam);
        }

        public void UpdateNextStage(string nextLevelName)
        {
            // Staying on the same level raises the stage number (for example Matterhorn 1 becomes
            // Matterhorn 2), while a new level starts again at 1.
            if (nextLevelName.Equals(LevelName))
            {
                StageNumber++;
            }
            else
            {
                StageNumber = 1;
            }
            LevelName = nextLevelName;
            // The member cap grows by 4 on every advance, so it runs 5, 9, 13 from the first
            // stage.
            MaxStageMembers += 4;
            // Each team advances using its own LevelUpDescription.
            SkunkTeamDescription.UpdateNextStage(SkunkTeamDescription.LevelUpDescription);
            SpiceTeamDescription.UpdateNextStage(SpiceTeamDescription.LevelUpDescription);
        }
    }
}
