/*
 * Static helpers that pass stack accuracy and stack cost calculations straight through to
 * FormationManager.
 */
using JALVABEX.Formation;
using JALVABEX.Quest.Weapon;
using JALVABEX.Core;

namespace JALVABEX.Quest
{    
    public class QuestUtil: UnityEngine.MonoBehaviour
    {
        public static int CalcStackAcc(int base_acc, int stack_num)
        {
            return FormationManager.CalcStackAcc(base_acc, stack_num);
        }

        public static int CalcStackCost(int stack_num)
        {
            return FormationManager.CalcStackCost(stack_num);
        }
    }
}
