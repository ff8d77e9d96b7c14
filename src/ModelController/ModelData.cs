/*
 * Holds one settable data path string and nothing else.
 */
namespace ModelController
{
    public class ModelData
    {
        private string strDataPath;
        public ModelData()
        { 
        }

        public string DataPath
        {
            get { return strDataPath; }
            set { strDataPath = value; }
        }

    }
}
