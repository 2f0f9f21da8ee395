using System;
using System.ComponentModel;

namespace SyveTia.License
{
    /// <summary>
    /// The licence provider of SyveTia's licensed products. No key exists here: it grants no
    /// licence, refusing with a LicenseException where the caller allows exceptions.
    /// </summary>
    public class SyveTiaLicenseProvider : LicenseProvider
    {
        public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, "No SyveTia licence key is installed for " + type.FullName + ".");
            }
            return null;
        }
    }
}
