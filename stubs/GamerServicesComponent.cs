// Stand-in for the console's Microsoft.Xna.Framework.GamerServices.GamerServicesComponent: a
// component that does nothing, since there are no gamer services here.
namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }
}
