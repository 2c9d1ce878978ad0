using System;
using System.Collections;
using System.IO;

namespace Common
{
    /// <summary>
    /// Reads the connection settings from ConnInfo.txt beside the CommonDP assembly, one KEY=VALUE
    /// per line, the keys named like the fields of clsConst.
    /// </summary>
    public class Loadifno
    {
        private const string msSettingsFile = "ConnInfo.txt";

        public clsConst GetConnStr()
        {
            return ReadConnInfo(false);
        }

        public clsConst GetConnStrwithLIB()
        {
            return ReadConnInfo(true);
        }

        private clsConst ReadConnInfo(bool bWithLIB)
        {
            try
            {
                Hashtable oSettings = new Hashtable();
                // The file is looked for beside the assembly holding this class, not in the
                // working directory.
                string sPath = Path.Combine(Path.GetDirectoryName(typeof(Loadifno).Assembly.Location), msSettingsFile);
                foreach (string sLine in File.ReadAllLines(sPath))
                {
                    int nPos = sLine.IndexOf('=');
                    // Lines with no '=' or with nothing before it are skipped; a value keeps any
                    // later '=' signs.
                    if (nPos > 0)
                    {
                        // A repeated key keeps the last value in the file.
                        oSettings[sLine.Substring(0, nPos).Trim()] = sLine.Substring(nPos + 1).Trim();
                    }
                }

                clsConst oConnInfo = new clsConst();
                // A key missing from the file leaves its field null.
                oConnInfo.DRIVER = (string)oSettings["DRIVER"];
                oConnInfo.DATASOURCE = (string)oSettings["DATASOURCE"];
                oConnInfo.USERID = (string)oSettings["USERID"];
                oConnInfo.PASSWORD = (string)oSettings["PASSWORD"];
                if (bWithLIB)
                {
                    oConnInfo.CATEGORY = (string)oSettings["CATEGORY"];
                }

                return oConnInfo;
            }
            catch (Exception exception)
            {
                throw new Exception(exception.Message);
            }
        }
    }
}
