/*
 * Holds a run record's identifier, name, token, creator and time offset as plain properties with
 * no validation. ToString returns only Name, so an unnamed run shows as an empty string.
 */
namespace ArmadilloWizardLib.Data
{
    public class LiveMap_Run
    {
        #region Parameters

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        /// <summary>
        /// This stays int.MinValue until a caller sets ID.
        /// </summary>
        protected int _id = int.MinValue;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        protected string _name = "";

        public string Token
        {
            get { return _token; }
            set { _token = value; }
        }
        protected string _token = "";
        
        public string CreatedBy
        {
            get { return _createdBy; }
            set { _createdBy = value; }
        }
        protected string _createdBy = "";
        
        /// <summary>
        /// A plain double with no unit or range enforced here, which stays 0.0 unless set.
        /// </summary>
        public double TimeOffset
        {
            get { return _timeOffset; }
            set { _timeOffset = value; }
        }
        protected double _timeOffset = 0.0;

        #endregion

        #region Standard Functions

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
