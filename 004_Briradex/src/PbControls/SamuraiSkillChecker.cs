using Briradex.Stubs;

namespace PbControls
{
    public static class SamuraiSkillChecker
    {
        /// <summary>
        /// Whether the installed analysis engine has the skill.
        /// </summary>
        public static bool CheckSkill(SamuraiElementEnum element)
        {
            return SamuraiAnalysis.HasSkill(element);
        }
    }
}
