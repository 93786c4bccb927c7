namespace StudioWebView.Model.Util
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Xml;
    using System.Xml.Schema;

    /// <summary>
    /// Provide basic encrypt and decrypt features
    /// </summary>
    class Crypto
    {
        /// <summary>
        /// Receives diagnostic text from schema validation and decryption failures.
        /// </summary>
        public delegate void Trace(string msg);
        static Trace traceHandlers;
        /// <summary>
        /// Event provide tracing information. Set a break point in this method,
        /// if there  is any conversion problem in your payload.
        /// </summary> 
        public static event Trace TraceMessage
        {
            // Synchronized on a static accessor locks on the type, so concurrent subscribe and
            // unsubscribe calls cannot lose a handler.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                traceHandlers += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                traceHandlers -= value;
            }
        }

        private static void InternalTrace(string msg)
        {
            if (traceHandlers != null)
                traceHandlers(msg);
        }

        /// <summary>
        /// Basic decrypt method
        /// </summary>
        /// <param name="encryptedXML">Encypted XML to be decoded</param>
        /// <returns></returns>
        public static String Decrypt(String encryptedXML, String password)
        {
            // The arguments are positional: the caller's password becomes the passphrase, and each
            // local here shifts one slot to the right in the private overload.
            String passPhrase = "<salt-value>";
            String saltValue = "MD5";
            int passwordIterations = 1; // can be any number
            // The text must be 16 ASCII characters because the IV has to match the 16-byte AES
            // block.
            String initVector = "191059b0ca99a6d5"; // must be 16 bytes
            // This gives 128 / 8 = 16 key bytes taken from the derived password.
            int keySize = 128; // can be 192 or 256
            return Decrypt(encryptedXML, password, passPhrase, saltValue, passwordIterations, initVector, keySize);
        }

        /// <summary>
        /// Returns 32 uppercase hex characters, two for each of the 16 hash bytes.
        /// </summary>
        private static String CalculateMD5Hash(string input)
        {
            // step 1, calculate MD5 hash from input
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // ASCII encoding turns every non-ASCII character into '?', so inputs that differ only
            // in such characters hash the same.
            byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
            byte[] hash = md5.ComputeHash(inputBytes);

            // step 2, convert byte array to hex string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The result depends only on seed, so a given seed always yields the same 32-character hex
        /// string.
        /// </summary>
        public static string GetAuxString(string seed)
        {
            List<int> l1 = new List<int>() { 29, 7, 20, 43, 17, 12, 31, 52, 21 };
            List<int> l2 = new List<int>() { 13, 9, 32, 14, 22, 14, 26, 38, 4 };
            string strTmp1 = "Invalid dynamic-link library(DLL) file.\nOne of the DLLs required to run this\nproject was corrupt.";
            string strTmp2 = "Attempt was made to load a second instance\nof an executable file containing multiple data\nsegments that were not marked read-only.";
            string strTmp3 = "Connection reset by peer. An existing connection was forcibly\nclosed by the remote host. This normally results if the peer\napplication on the remote host is suddenly stopped, the host is\nrebooted, or the remote host uses a hard close. This error may\nalso result if a connection was broken due to keep-alive \nactivity detecting a failure while one or more operations are \nin progress.";

            StringBuilder builder = new StringBuilder(strTmp1);
            string str2use;
            int idx = 0;
            int pos = 0;

            for (int i = 0; i < 9; i++)
            {
                // Even steps take their character from strTmp2 and odd steps take it from strTmp3.
                if (i % 2 == 0)
                    str2use = strTmp2;
                else
                    str2use = strTmp3;
                idx = l1[i];
                pos = l2[i];
                // This guard skips any index that falls outside either string instead of throwing.
                if ((builder.Length > idx) && (str2use.Length > pos))
                    builder[idx] = str2use[pos];
            }

            string auxString = builder.ToString();
            string tmpString = "Your security group does not allow you to change this object value." + seed;
            // The seed sits between the fixed sentence and the modified text, so the order of
            // concatenation changes the hash.
            string result = CalculateMD5Hash(tmpString + auxString);
            return result;
        }

        /// <summary>
        /// Basic symmetric decrypt method of AES algorithm
        /// </summary>
        /// <param name="cipherText"></param>
        /// <param name="passPhrase"></param>
        /// <param name="saltValue"></param>
        /// <param name="hashAlgorithm"></param>
        /// <param name="passwordIterations"></param>
        /// <param name="initVector"></param>
        /// <param name="keySize"></param>
        /// <returns></returns>
        private static String Decrypt(String cipherText,
                                     String passPhrase,
                                     String saltValue,
                                     String hashAlgorithm,
                                     int passwordIterations,
                                     String initVector,
                                     int keySize)
        {
            // Convert strings defining encryption key characteristics into byte
            // arrays. Let us assume that strings only contain ASCII codes.
            // If strings include Unicode characters, use Unicode, UTF7, or UTF8 
            // encoding
            byte[] initVectorBytes = Encoding.ASCII.GetBytes(initVector);
            // With a single PBKDF2 iteration the same passphrase and salt always derive the same
            // key.
            byte[] saltValueBytes = Encoding.ASCII.GetBytes(saltValue);

            // Convert our ciphertext into a byte array
            byte[] cipherTextBytes = Convert.FromBase64String(cipherText);

            // First, we must create a password, from which the key will be 
            // derived. This password will be generated from the specified 
            // passphrase and salt value. Password creation can be done in
            // several iterations.
            Rfc2898DeriveBytes password = new Rfc2898DeriveBytes(passPhrase,
                                                                saltValueBytes,
                                                                passwordIterations);

            // Use the password to generate pseudo-random bytes for the encryption
            // key. Specify the size of the key in bytes (instead of bits).
            byte[] keyBytes = password.GetBytes(keySize / 8);

            // Create uninitialized Rijndael encryption object.
            RijndaelManaged symmetricKey = new RijndaelManaged();

            // It is reasonable to set encryption mode to Cipher Block Chaining
            // (CBC). Use default options for other symmetric key parameters.
            symmetricKey.Mode = CipherMode.CBC;

            // Generate decryptor from the existing key bytes and initialization 
            // vector. Key size will be defined based on the number of the key 
            // bytes.
            ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes,
                                                                     initVectorBytes);

            // Define memory stream which will be used to hold encrypted data.
            MemoryStream memoryStream = new MemoryStream(cipherTextBytes);

            // Define cryptographic stream (always use Read mode for decryption).
            CryptoStream cryptoStream = new CryptoStream(memoryStream,
                                                        decryptor,
                                                        CryptoStreamMode.Read);

            // Since at this point we don't know what the size of decrypted data
            // will be, allocate the buffer long enough to hold ciphertext;
            // plaintext is never longer than ciphertext.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            // Start decrypting.
            int decryptedByteCount = cryptoStream.Read(plainTextBytes,
                                                      0,
                                                      plainTextBytes.Length);

            // Close both streams.
            memoryStream.Close();
            cryptoStream.Close();

            // Convert decrypted data into a string. 
            // Let us assume that the original plaintext string was UTF8-encoded.
            string plainText = Encoding.UTF8.GetString(plainTextBytes,
                                                      0,
                                                      decryptedByteCount);

            // Return decrypted string.   

            return plainText;
        }

        /// <summary>
        /// Internal method to do schema check
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        static bool ValidateXML(Stream stream)
        {
            XmlReader elementReader = null;
            try
            {
                string strSchemaPath;
                // The schema is resolved next to the executing assembly, not relative to the
                // working directory.
                strSchemaPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "Schemas\\screen.xsd");
                XmlReaderSettings settings = new XmlReaderSettings();
                // Warnings are passed to the handler only for tracing; errors make the handler
                // throw, which ends up in the catch.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationType = ValidationType.Schema;
                settings.ValidationEventHandler += new ValidationEventHandler(ValidationEventHandler);

                XmlReader r = XmlReader.Create(strSchemaPath);
                settings.Schemas.Add(null, r);
                // Schemas.Add has already loaded the schema, so its reader can be closed straight
                // away.
                r.Close();
                elementReader = XmlReader.Create(stream, settings);

                XmlDocument doc = new XmlDocument();
                // Loading the whole document drives validation; any schema error surfaces as an
                // exception here.
                doc.Load(elementReader);
                return true;
            }
            catch (Exception e)
            {
                // Every failure returns false, including a missing schema file.
                InternalTrace(e.Message);
                return false;
            }
            finally
            {
                if (elementReader != null && elementReader.ReadState != ReadState.Closed)
                {
                    // The reader was created with default settings and does not close the caller's
                    // stream.
                    elementReader.Close();
                }
            }
        }     

        static bool ValidateXMLContent(string xml, string password)
        {
            try
            {
                // An empty password means the content is plain XML; a null password throws and
                // returns false.
                if (password.Length > 0)
                {
                    xml = Model.Util.Crypto.Decrypt(xml, password);
                }
                // The text is encoded as UTF-16 for the reader, whatever encoding the XML
                // declaration names.
                Byte[] contentCorrupted = Encoding.Unicode.GetBytes(xml);
                MemoryStream sr = new MemoryStream(contentCorrupted);
                return ValidateXML(sr);
            }
            catch (Exception e)
            {
                InternalTrace(e.Message);
                return false;
            }
        }

        static void ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            InternalTrace(string.Format("{0}: {1}", e.Severity, e.Message));
            // Throwing here aborts Load, so only warnings let validation continue.
            if (e.Severity == XmlSeverityType.Error)
                throw e.Exception;
        }
    }
}
