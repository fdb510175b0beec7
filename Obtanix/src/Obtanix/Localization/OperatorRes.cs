namespace Obtanix.Localization
{
    /// <summary>
    /// Texts of the common operations.
    /// </summary>
    public static class OperatorRes
    {
        /// <summary>
        /// {0}: what was being edited.
        /// </summary>
        public static string NotFindEditingObj { get { return "{0} being edited was not found."; } }

        /// <summary>
        /// {0}: what to select, {1}: the operation.
        /// </summary>
        public static string PleaseSelectObj { get { return "Please select the {0} to {1}."; } }

        public static string Delete { get { return "delete"; } }

        /// <summary>
        /// {0}: the field, {1}: its value.
        /// </summary>
        public static string ValueExisted { get { return "{0} \"{1}\" already exists."; } }

        public static string Code { get { return "Code"; } }
    }
}
