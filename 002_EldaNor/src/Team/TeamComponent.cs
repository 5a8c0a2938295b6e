/*
 * Owns one barracks component built from this team's description. Initialize must run before
 * AddToScreen, because Initialize creates the barracks and AddToScreen only hands that instance to
 * the screen.
 */
using Integrity.Component;
using Microsoft.Xna.Framework;
using Integrity.Utils;
using EldaNor.GameScreen;
using EldaNor.Barracks;

namespace EldaNor.Team
{
    public class TeamComponent : IntegrityComponent
    {
        private BarracksComponent barracks;

        public TeamDescription TeamDescription
        {
            get
            {
                // The cast throws if Description no longer holds a TeamDescription.
                return (TeamDescription)this.Description;
            }
        }

        public TeamComponent(Game g) : base(g) 
        {
            this.Description = new TeamDescription();
        }

        public override void Initialize(IntegrityDescription d)
        {

            base.Initialize(d);

            this.barracks = new BarracksComponent(this.Game);
            this.barracks.Initialize(this.TeamDescription.BarracksDescription);
        }

        public void AddToScreen(Integrity.Screen.Screen sc)
        {
            sc.Add(this.barracks);
        }

    }
}
