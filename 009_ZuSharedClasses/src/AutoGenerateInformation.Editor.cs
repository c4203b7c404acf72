using System;
using System.Runtime.Serialization;

namespace ZuiOSLib
{
    public partial class AutoGenerateInformation
    {
        /// <summary>True for the fisheye background the editor makes itself, false for one the user picked.</summary>
        [OptionalField]
        public bool Autogenerate;

        public AutoGenerateInformation Clone() { return Utilities.Clone(this); }
    }
}
