/*
 * Holds a pig record's identifier, name and notes as plain settable properties with no checks.
 * ToString returns Name alone, so a list of these shows names.
 */
namespace ArmadilloWizardLib.Data
{
    public class LiveMap_Pig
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
        
        public string Notes
        {
            get { return _notes; }
            set { _notes = value; }
        }
        protected string _notes = "";

        #endregion

        #region Standard Functions

        public override string ToString()
        {
            return Name;
        }

        #endregion
    }
}
