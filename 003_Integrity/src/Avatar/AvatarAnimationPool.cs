/*
 * Loads named avatar animation data through the game's content manager once per name and keeps it
 * in a hashtable. The constructor registers the pool as the IAvatarAnimationPool service.
 */
using System;


using Microsoft.Xna.Framework;


namespace Integrity.Avatar
{
    public class AvatarAnimationPool : IAvatarAnimationPool
    {
        public static int WALK;

        private System.Collections.Hashtable animationMap;
        private Game game;
        
        public AvatarAnimationPool(Game game)
        {
            animationMap = new System.Collections.Hashtable();
            
            this.game = game;
            game.Services.AddService(typeof(IAvatarAnimationPool), this);
        }

        public CustomAvatarAnimationPlayer CreateAnimation(string name)
        {
            if (!animationMap.Contains(name))
            {
                animationMap.Add(name, game.Content.Load<IntegrityAvatarData.CustomAvatarAnimationData>(name));
            }
            IntegrityAvatarData.CustomAvatarAnimationData cad = (IntegrityAvatarData.CustomAvatarAnimationData)(animationMap[name]);
            // Each call gets a new player, but every player for the same name shares the one
            // cached data object.
            return new CustomAvatarAnimationPlayer(name, cad.Length, cad.Keyframes);
        }
    }
}
