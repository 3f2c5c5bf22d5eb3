/*
 * Plain data holders for a project: its details, its location and its building category as id and
 * value pairs, plus collaborators each with a spec permission.
 */
namespace VSBCommon.Remote.Types
{
    public class ProjectInfo
    {
        public string bidDate;
        public string name;
        public string area;
        public CollaboratorInfo[] collaborators;
        /// <summary>
        /// Each id sits beside its text value, and nothing here keeps the two in step.
        /// </summary>
        public long buildingClassId;
        public string buildingClassValue;
        public long buildingTypeId;
        public string buildingTypeValue;
        public string address;
        public long countryId;
        public string countryValue;
        public long provinceId;
        public string provinceValue;
        public long cityId;
        public string cityValue;
    }

    public class CollaboratorInfo
    {
        public string email;
        public string specPermission;

        /// <summary>
        /// The permission argument fills specPermission, and neither value is checked.
        /// </summary>
        public CollaboratorInfo(string email, string permission)
        {
            this.email = email;
            this.specPermission = permission;
        }
    }
}
