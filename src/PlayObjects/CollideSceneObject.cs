using Microsoft.Xna.Framework;
using Renderer;

namespace PlayObjects{
    // These are the objects that interact physically with the world.
    public abstract class CollideSceneObject
    {

        /// <summary>
        /// Subclasses only have to draw; there is no update or wake step here.
        /// </summary>
        public abstract void Draw(TimeTracker gametime);
        
    }


}
