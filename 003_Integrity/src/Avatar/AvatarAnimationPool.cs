using System;


using Microsoft.Xna.Framework;


namespace Integrity.Avatar
{
    /// <summary>
    /// Caches loaded animation data by asset name and registers itself as the IAvatarAnimationPool
    /// service on construction.
    /// </summary>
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
            IntegrityAvatarData.CustomAvatarAnimationData cad;

            // Each asset is loaded once; later calls reuse the cached data.
            if (!animationMap.Contains(name))
            {
                cad = game.Content.Load<IntegrityAvatarData.CustomAvatarAnimationData>(name);
                animationMap.Add(name, cad);
            }
            IntegrityAvatarData.CustomAvatarAnimationData cad2 = (IntegrityAvatarData.CustomAvatarAnimationData)(animationMap[name]);
            // Every call returns a new player over the shared keyframes, so players do not share
            // playback state.
            return new CustomAvatarAnimationPlayer(name, cad2.Length, cad2.Keyframes);
        }
    }
}
