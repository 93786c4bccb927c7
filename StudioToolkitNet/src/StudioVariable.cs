using System;
using System.Runtime.InteropServices;
using System.Text;
namespace StudioToolkitNet
{
    /// <summary>
    /// The StudioVariable class is used to read or write tag variables.\n
    /// Each object instance is linked to a single tag.\n
    /// Each object instance can be used to get and set variable to its linked tag.\n
    /// </summary>
    [ComVisible(true)]
    public class StudioVariable
    {
        /// <summary>
        /// All fields are blittable, so the instance is pinned during a call and the values
        /// DBGetVar writes into it stay in _var for later reads and writes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        // structure to be exactly the same in CVar in unGeneric.h
        private class CVar
        {
            public Int16 m_nVar;
            public Int16 m_nIndex;
            public int m_nVal1;      
        }

        private const int MAX_STRING_SIZE = 1024;

        private StudioToolkit _instance;
        private string _name;
        private CVar _var = new CVar();

        [DllImport("StudioToolkit.dll", CharSet = CharSet.Unicode)]
        private static extern int DBGetVar(CVar tag, string name);

        [DllImport("StudioToolkit.dll", CharSet = CharSet.Unicode)]
        private static extern string UNReadString(CVar tag, StringBuilder RetValue, int numMaxSize);

        [DllImport("StudioToolkit.dll", CharSet = CharSet.Unicode)]
        private static extern void UNWriteString(CVar tag, string value, int numTask);
        
        /// <summary>
        /// Object constructor
        /// </summary>
        public StudioVariable()
        {
           
        }

        internal StudioVariable(StudioToolkit instance, string name)
        {
            _name = name;
            _instance = instance;

            if (name == null || instance == null)
            {
                throw new ArgumentNullException();
            }

            // A return of 0 means the name was not resolved; otherwise _var now identifies the tag
            // for UNReadString and UNWriteString.
            if (DBGetVar(_var, name) == 0)
            {
                throw new ArgumentException("Invalid tag name: " + name);
            }
        }

        /// <summary>
        /// Gets or sets the value of the string type tags
        /// </summary>
        [ComVisible(true)]
        public string StringValue
        {
            get
            {
                // When disconnected the getter returns null and the setter drops the value without
                // error.
                if (!_instance.IsConnected)
                {
                    return null;
                }

                StringBuilder retVal = new StringBuilder(4096);
                // The native side is limited to MAX_STRING_SIZE characters; the builder's capacity
                // is larger.
                UNReadString(_var, retVal, MAX_STRING_SIZE);
                return retVal.ToString();
            }
            set
            {
                if (!_instance.IsConnected)
                {
                    return;
                }
                UNWriteString(_var, value, 0);
            }
        }

        /// <summary>
        /// Sets the StudioToolkit instance, allows to reuse an existing StudioVariable object\n
        /// </summary>
        [ComVisible(true)]
        public StudioToolkit Instance
        {
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                _instance = value;
            }
        }

        /// <summary>
        /// Sets the tag name, allows to reuse an existing StudioVariable object\n
        /// </summary>
        [ComVisible(true)]
        public string TagName
        {
            set 
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }

                _name = value;

                // The same _var is overwritten, so the object switches to the new tag.
                if (DBGetVar(_var, _name) == 0)
                {
                    throw new ArgumentException("Invalid tag name: " + _name);
                }
            }
        }


    }
}
