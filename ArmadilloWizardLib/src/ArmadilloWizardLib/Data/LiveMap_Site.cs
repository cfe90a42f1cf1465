/*
 * Holds one site's identifier, name, point type, description, location name and coordinates as
 * settable properties with no validation. PointType and PointTypeID are two views of the same
 * field. ToString builds a label from AGRName and AGRLocation.
 */
namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// Represents a site in InspectorData
    /// </summary>
    public class LiveMap_Site
    {
        #region Enums

        /// <summary>
        /// The values start at 1, so PointTypeID reads 1 for Generic and 2 for AGR, and no member
        /// has the value 0.
        /// </summary>
        public enum TypeOfPoint
        {
            Generic = 1,
            AGR = 2
        }

        #endregion

        #region Parameters

        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }
        protected int _id = int.MinValue;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        protected string _name = "";
        
        public TypeOfPoint PointType
        {
            get { return _pointType; }
            set { _pointType = value; }
        }
        protected TypeOfPoint _pointType = TypeOfPoint.Generic;

        public int PointTypeID
        {
            get { return (int)_pointType; }
            // The cast accepts any integer without checking it against the enum, so setting 5
            // stores 5 and reads back 5.
            set { PointType = (TypeOfPoint)value; }
        }

        public string PointDescription
        {
            get { return _pointDescription; }
            set { _pointDescription = value; }
        }
        protected string _pointDescription = "";
        
        public string AGRName
        {
            get { return _AGRName; }
            set { _AGRName = value; }
        }
        protected string _AGRName = "";
        
        public string AGRLocation
        {
            get { return _AGRLocation; }
            set { _AGRLocation = value; }
        }
        protected string _AGRLocation = "";

        /// <summary>
        /// Latitude and Longitude both start at 0.0 until they are set.
        /// </summary>
        public double Latitude
        {
            get { return _latitude; }
            set { _latitude = value; }
        }
        protected double _latitude = 0.0;
        
        public double Longitude
        {
            get { return _longitude; }
            set { _longitude = value; }
        }
        protected double _longitude = 0.0;

        #endregion

        #region Standard Functions

        public override string ToString()
        {
            // An empty location gives only the name, so North alone gives North. With the location
            // Gate 3 the result is North - Gate 3.
            if (AGRLocation.Length == 0)
                return AGRName;
            return AGRName + " - " + AGRLocation;
        }

        #endregion
    }
}
