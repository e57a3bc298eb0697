/*
 * Collects the string tokens for an appropriateness view. There are "${...}" placeholders for the
 * not-taken, not-passed and passed states and for their class slots, plain class names such as
 * "appropriateness-table", and tokens for a client-profile button and a module name.
 */
namespace Dalneza.FrontEnd.ClientStation
{
    public static class AppropriatenessConstants
    {
        public const string AppropriatenessNotTakenPlaceholder = "${AppropriatenessNotTaken}";
        public const string AppropriatenessNotPassedPlaceholder = "${AppropriatenessNotPassed}";
        public const string AppropriatenessPassedPlaceholder = "${AppropriatenessPassed}";
        public const string ClassAppropriatenessTable = "appropriateness-table";
        public const string ClassNotTakenPlaceHolder = "${NotTakenClass}";
        public const string ClassNotPassedPlaceHolder = "${NotPassedClass}";
        public const string ClassPassedPlaceHolder = "${PassedClass}";
        public const string ClassInfoPlaceHolder = "${InfoClass}";
        public const string ClassAppropriatenessCollapse = "appropriateness-tag-collapse";
        public const string ClassAppropriateness = "appropriateness-tag";

        public const string ClientProfileButton = "${ClientProfileButton}";
        /// <summary>
        /// Unlike the other placeholders this token has no braces, so it has to be matched in
        /// exactly this form.
        /// </summary>
        public const string Modulename = "$Modulename";
        

    }
}
