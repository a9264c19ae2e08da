using System;
using System.Collections.Generic;
using System.Globalization;
using ELVEVIO;

namespace Escape
{
    /// <summary>
    /// Holds the translated strings for the device language, read in file order so that an index
    /// picks a string.
    /// </summary>
    class TextLibrary
    {
        protected List<string> m_text;

        public static TextLibrary createInstance(string pszArchiveFilename)
        {
            // Create memory for an instance of the text library
            TextLibrary library = new TextLibrary();

            // See which language our device is set to
            CultureInfo culture = CultureInfo.CurrentCulture;
            // Uses the two-letter language part of the culture name, e.g. "fr-FR" becomes
            // "fr.dat".
            String sLocale = culture.Name.Substring(0, 2) + ".dat";

            // Open text library from the data file.
            elvevioInputStream inStream = elvevioInputStream.createInstance(elvevioHash.hashValue(sLocale), pszArchiveFilename);

            // English is the default locale if the file was not available
            if (inStream == null)
            {
                // Falls back to English when no file exists for the device language.
                inStream = elvevioInputStream.createInstance(elvevioHash.hashValue("en.dat"), pszArchiveFilename);
            }

            // Read in the file data
            if (inStream != null)
            {
                uint size = (uint)inStream.size();
                byte[] pBuffer = inStream.transferBuffer();

                // Close our input stream since we already have the data we need
                inStream.close();

                // Create a fileio object for easy string reading
                FileIO pFile = FileIO.createInstance(size, pBuffer);
                if (pFile != null)
                {
                    // the leading short determines the number of strings for this translation
                    int cNumStrings = pFile.readShort();
                    // A count read from the file sets the capacity; a count of zero or below reads
                    // no strings.
                    library.m_text = new List<string>(cNumStrings);

                    // Parse out each individual string stored in this source file
                    for (int i = 0; i < cNumStrings; i++)
                    {
                        // Read in each string
                        String sData = pFile.readString(true);

                        // Add it to our string library
                        library.m_text.Add(sData);
                    }

                    // Close our FileIO object
                    FileIO.close(pFile);
                }
                else
                {
                    // failed to create a string library... give it its memory, but don't bother filling it.
                    library.m_text = new List<string>();
                }
            }

            // If neither file opened, m_text stays null and GetString will throw.
            return library;
        }

        public String GetString(int index)
        {
            // Indexes out of range give null rather than an exception, so callers must check.
            if (index >= 0 && index < m_text.Count)
            {
                return m_text[index];
            }

            return null;
        }

        private TextLibrary()
        {
        }
    }
}
