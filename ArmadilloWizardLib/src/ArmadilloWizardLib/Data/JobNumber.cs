using System;

namespace ArmadilloWizardLib.Data
{
    /// <summary>
    /// Stores information about a job number.
    /// </summary>
    public class JobNumber
    {
        /// <summary>
        /// The number, typically in the format MT####
        /// </summary>
        public string Number
        {
            get { return _Number; }
            set { _Number = value; }
        }
        /// <summary>
        /// "-1" marks "no number". Equals treats it that way and falls back to comparing JobName.
        /// </summary>
        private string _Number = "-1";
        /// <summary>
        /// The number converted to an integer
        /// </summary>
        public int Number_Numeric
        {
            get { return _Number_Numeric; }
            set { _Number_Numeric = value; }
        }
        private int _Number_Numeric = -1;
        /// <summary>
        /// The name of the project.
        /// </summary>
        public string JobName
        {
            get { return _JobName; }
            set { _JobName = value; }
        }
        private string _JobName = "";
        /// <summary>
        /// The name of the customer.
        /// </summary>
        public string JobCustomer
        {
            get { return _JobCustomer; }
            set { _JobCustomer = value; }
        }
        private string _JobCustomer = "";

        /// <summary>
        /// Default constructor.
        /// </summary>
        public JobNumber()
        {
            Number = "-1";
            Number_Numeric = -1;
            JobName = "Unknown Job";
            JobCustomer = "Unknown Customer";
        }

        /// <summary>
        /// Creates a copy of a JobNumber object.
        /// </summary>
        /// <param name="j">The object to copy.</param>
        public JobNumber(JobNumber j)
        {
            Number = j.Number;
            Number_Numeric = j.Number_Numeric;
            JobName = j.JobName;
            JobCustomer = j.JobCustomer;
        }

        /// <summary>
        /// The string representation. If both the Number and JobName are set, then 
        /// the string will be ###: JobName. Otherwise, if only the Number is set, then
        /// only the Number will be returned.
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            if (JobName.Length == 0)
                return Number.ToString();
            else
                return Number.ToString() + ": " + JobName;
        }

        /// <summary>
        /// Checks the persistent values for equality. If either of the JobNumbers has no Number
        /// set, then the JobName field will be used exclusively. Otherwise, the Number will be used.
        /// An integer is compared to the Numerical value.
        /// </summary>
        /// <param name="obj">The other object to compare this one to.</param>
        /// <returns>Whether the two objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (obj.GetType() == typeof(JobNumber))
            {
                JobNumber other = (JobNumber)obj;
                if (Number == "-1" || other.Number == "-1")
                {
                    return (other.JobName.ToUpper() == JobName.ToUpper());
                }
                else
                {
                    return (other.Number == Number);
                }
            }
            else if (obj.GetType() == typeof(int))
            {
                return ((int)obj == Number_Numeric);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the hash code for this instance of the object.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Equals can match on the Number or on the JobName alone, so only one shared value
            // keeps every pair of equal JobNumbers on the same hash code.
            return 0;
        }

    }
}
