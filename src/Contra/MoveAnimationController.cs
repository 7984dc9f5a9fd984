/*
 * Adds nothing to the base controller.
 */
namespace Contra
{
    public class MoveAnimationController : ContraAnimationController
    {
        public MoveAnimationController() 
        {

        }
    }
}
