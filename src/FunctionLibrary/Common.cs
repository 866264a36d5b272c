namespace FunctionLibrary
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml;
	using System.Diagnostics;
	
	/// <summary>
	/// Static helpers for paths, strings, arrays and form controls. Paths are split on backslashes
	/// only, but for the last part of a listed path, which is taken with either separator.
	/// </summary>
	public class Common
	{		
        /// <summary>
        /// Delete any empty directories in a directory
        /// </summary>

		public static bool DeleteEmptyDirectories(string Dir)
		{
			// Subfolders are cleaned depth first, so a folder that holds only empty folders is
			// removed in the same pass. Dir itself is never deleted. Returns false only when Dir
			// does not exist.
			if(Directory.Exists(Dir) == false)
				return false;

			string[] Directories = Directory.GetDirectories(Dir);

			foreach(string strDir in Directories) {
				DeleteEmptyDirectories(strDir);

				if (IsDirectoryEmpty(strDir) == true)
					Directory.Delete(strDir);

			}

			return true;

		}

        public static bool IsItemChecked(CheckedListBox CLB, string Item)
        {
            if(CLB.CheckedItems.Contains(Item) == true)
                return true;
            else
                return false;
        }


		/// <summary>
		/// Delete any empty directories in a directory
		/// </summary>

		public static bool DeleteEmptyDirectories(string Dir, bool Recursive, bool ExcludeExclamations)
		{
			if(Directory.Exists(Dir) == false)
				return false;

			string[] Directories = Directory.GetDirectories(Dir);

			foreach(string strDir in Directories) {

				// When ExcludeExclamations is true, a folder whose own name starts with "!" is
				// skipped whole, and nothing beneath it is cleaned. With Recursive false, only
				// direct children that are already empty are removed.
				if((ExcludeExclamations == true && Path.GetFileName(strDir).StartsWith("!") == false) || (ExcludeExclamations == false))
				{
					if(Recursive == true)
						DeleteEmptyDirectories(strDir, Recursive, ExcludeExclamations);

					if (IsDirectoryEmpty(strDir) == true)
						Directory.Delete(strDir);

				}
			}

			return true;

		}


        public static string GetApplicationSetting(string Setting)
        {
            //create xml object and load file into memory

            XmlDocument XMLDoc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            XMLDoc.XmlResolver = null;

            // The file is read again on every call. Both failures show a warning and return "",
            // which a caller cannot tell apart from a setting whose value is empty.
            try
            {
                XMLDoc.Load(Application.StartupPath + "\\Settings.xml");
            }
            catch
            {
                MessageBox.Show("\"" + Setting + "\" setting could not be loaded because settings file could not be loaded at: \r\n\r\n" + Application.StartupPath + "\\Settings.xml", "Function - GetApplicationSetting()", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }

            try
            {
                // The name is placed inside quotes in the XPath, so a name containing an
                // apostrophe makes the query fail and ends in the catch below.
                return XMLDoc.SelectSingleNode("/Settings/Setting[@Name='" + Setting + "']/@Value").Value;
            }
            catch
            {
                MessageBox.Show("\"" + Setting + "\" does not exist in settings file located at: \r\n\r\n" + Application.StartupPath + "\\Settings.xml", "Function - GetApplicationSetting()", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return "";
            }
        }


        /// <summary>
        /// Returns the number of occurances of a substring within a string
        /// </summary>

        public static int GetNumberOfOccurances(string Str, string SubStr)
        {
            // Counts non-overlapping matches, so "aaa" with "aa" gives 1. An empty Str or SubStr
            // gives 0.
            int NumberOfOccurances = 0;

            while(Str.IndexOf(SubStr) >= 0 && Str != "" && SubStr != "")
            {
                //remove the substring
                Str = Str.Remove(0, Str.IndexOf(SubStr) + SubStr.Length);

                NumberOfOccurances++;
            }

            return NumberOfOccurances;
        }

        public static string GetStringAfter(string Str, string Delimiter, int DelimiterPosition)
        {
            //break string apart using the delimiter
            string[] aryStr = Str.Split(Delimiter.ToCharArray(0, 1));

            // Returns the last DelimiterPosition parts. For "C:\a\b\c.txt" with position 2 this
            // gives "b\c.txt". Too few parts or a position of 0 gives "". Only the first character
            // of Delimiter is used to split, but the whole Delimiter is used to rejoin.
            if(aryStr.GetLength(0) < DelimiterPosition)
                return "";
            
            //rebuild string by adding until the starting position
            string strNew = "";
            for(int i = aryStr.GetLength(0) - DelimiterPosition; i < aryStr.GetLength(0); i++)
            {
                if(i == aryStr.GetLength(0) - DelimiterPosition)
                    strNew = aryStr[i];
                else
                    strNew = strNew + Delimiter + aryStr[i];
            }

            return strNew;
        }     



        public static string GetStringAfter(string Str, string Delimiter)
        {
            // Text after the last occurrence, so "C:\a\b.txt" gives "b.txt". No match gives "".
            int intIndex = Str.LastIndexOf(Delimiter);

            if(intIndex == -1)
                return "";

            return Str.Remove(0, intIndex + Delimiter.Length);
        }



        /// <summary>
        /// Returns what goes before the parameter specified
        /// </summary>
        
        public static string GetStringBefore(string Str, string Delimiter)
        {
            // Text before the last occurrence, so "C:\a\b.txt" gives "C:\a". No match gives "",
            // not the whole string.
            int intIndex = Str.LastIndexOf(Delimiter);
            
            if(intIndex < 0)
                return "";

            return Str.Remove(intIndex, Str.Length - intIndex);

        }


        /// <summary>
        /// Returns what goes before the Delimiter specified at the DelimterPosition specified
        /// </summary>
        
        public static string GetStringBefore(string Str, string Delimiter, int DelimiterPosition)
        {
            //break string apart using the delimiter
            string[] aryStr = Str.Split(Delimiter.ToCharArray(0, 1));

            //rebuild string by adding until the maxSubElements position
            string strNew = "";

            // Returns the first DelimiterPosition parts rejoined, so "C:\a\b\c.txt" with position
            // 2 gives "C:\a". A position past the part count returns Str unchanged, and 0 returns
            // "".
            if(DelimiterPosition > aryStr.GetLength(0))
                return Str;

            for(int i = 0; i < DelimiterPosition; i++)
            {
                if(i == 0)
                    strNew = aryStr[0];
                else
                    strNew = strNew + Delimiter + aryStr[i];
            }

            return strNew;
        }


		/// <summary>
		/// Checks whether a directory is truly empty
		/// </summary>

		public static bool IsDirectoryEmpty(string DirectoryPath) {

			//check if directory exists
			if(Directory.Exists(DirectoryPath) == false)
				return true;

			// A directory that does not exist counts as empty.
			string[] Directories = Directory.GetDirectories(DirectoryPath);
			string[] Files = Directory.GetFiles(DirectoryPath);

			if(Directories.GetLength(0) == 0 && Files.GetLength(0) == 0)
				return true;

			return false;
		}


        /// <summary>
        /// Gets the text of the radiobutton that called this function.
        /// </summary>
        
        public static string GetRadioButtonName(object sender) {
            
			//get name of button
			RadioButton rbButton = (RadioButton) sender;
			return rbButton.Text;
		
		}


		/// <summary>
		/// Checks a radio button in a collection of controls based on the text
		/// </summary>
		
		public static bool CheckRadioButton(Control.ControlCollection CtrlCollection, string RadioButtonText) {

            foreach(Control objCtrl in CtrlCollection) {
				// This compares the exact type name, so controls derived from RadioButton are
				// passed over. Only the top level of the collection is searched, and only the
				// first button whose text matches is checked.
				if(objCtrl.GetType().ToString() == "System.Windows.Forms.RadioButton") {
					RadioButton rbButton = (RadioButton) objCtrl;
					if(rbButton.Text == RadioButtonText) {
						rbButton.Checked = true;
						return true;
					}
				}
			}

			return false;
		}


		/// <summary>
		/// Takes a file path to a file and optional paremeters as a string and runs the file like double clicking on it
		/// </summary>
		
		public static bool RunFile (string FilePath, string Parameters) {
			
			if(File.Exists(FilePath) == false)
				return false;

			// Opens the file the way the shell would. Returns true once it has started, and false
			// only when the file is missing.
			Process.Start(FilePath, Parameters);
			return true;
		}

		public static string TrimStringBegin(string Str, string SubStr) {
			//check that there is at least enough characters to trim
			if(SubStr.Length == 0)
				return Str;

            //if the substr is at the beginning and it appears on on the beginning then trim
			if(Str.IndexOf(SubStr) == 0)
				Str = Str.Substring(SubStr.Length);
			
			return Str;

		}

		/// <summary>
		/// Removes at most one leading copy and then one trailing copy, so "xabx" with "x" gives
		/// "ab".
		/// </summary>
		public static string TrimString(string Str, string SubStr) {
            //check that there is at least enough characters to trim
            if (SubStr.Length == 0)
                return Str;

            //if the substr is at the beginning and it appears on on the beginning then trim
			if(Str.IndexOf(SubStr) == 0)
				Str = Str.Substring(SubStr.Length);

            //if the substr is on at the end and it appears on on the end then trim
			if(Str.EndsWith(SubStr))
				Str = Str.Substring(0, Str.Length - SubStr.Length);
			
			return Str;

		}


		public static string TrimStringEnd(string Str, string SubStr) {
            //check that there is at least enough characters to trim
            if (SubStr.Length == 0)
                return Str;

            //if the substr is at the end and it appears on on the end then trim
			if(Str.EndsWith(SubStr))
				Str = Str.Substring(0, Str.Length - SubStr.Length);
			
			return Str;
		}



		/// <summary>
		/// Returns a recursive look at all the files inside a directory
		/// </summary>

		public static string[] GetFiles(string DirPath) {

			// Files of this folder come first, then each subfolder's files in turn. A missing
			// folder gives an empty array.
			string [] aryFiles = new string[0];

			if(System.IO.Directory.Exists(DirPath) == false) 
				return aryFiles;

			//get all the files in the current folder
			aryFiles = System.IO.Directory.GetFiles(DirPath);

			//get all the directories in the current folder
			string[] aryDirs = System.IO.Directory.GetDirectories(DirPath);

			//loop through the directories to expand arrays
			foreach(string Dir in aryDirs) {
				//expand the array
				aryFiles = ExpandStringArray(aryFiles, GetFiles(Dir));
			}

			return aryFiles;
		}


		/// <summary>
		/// Returns a recursive look at all the directories inside a directory
		/// </summary>

		public static string[] GetDirectories(string Directory, bool Recursive) {

			string [] aryAllDirs = new string[0];
			string [] aryDirs = aryAllDirs;

			if(System.IO.Directory.Exists(Directory) == false) 
				return aryAllDirs;

			//get all the directories in the current folder
			aryDirs = ReverseStringArray(System.IO.Directory.GetDirectories(Directory));

			if(Recursive == true) {

				foreach(string Dir in aryDirs) {
					//get all the directories in the current folder
					aryAllDirs = ExpandStringArray(aryAllDirs, GetDirectories(Dir, Recursive));

					//add the current directory to the array too
					aryAllDirs = ExpandStringArray(aryAllDirs, Dir);
				}

				return aryAllDirs;

			} else {
				return aryDirs;
			}

		}

		/// <summary>
		/// Builds a new array, and the input is left as it was.
		/// </summary>
		public static string[] ReverseStringArray(string[] StringArray) {

			//allocate an array to hold new string
			int ArraySize = StringArray.GetLength(0);
			int i = 0;
			string[] ary = new string[ArraySize];

			//copy over elements in reverse
			ArraySize--;
			foreach(string xStr in StringArray) {
				ary[ArraySize] = StringArray[i];
				ArraySize--;
				i++;
			}
			return ary;

		}


		/// <summary>
		/// Returns a recursive look at all the files inside a directory
		/// </summary>

		public static string[] GetFilesRelative(string DirPath) {

			//get all the files in the current folder
			string[] aryFiles = GetFiles(DirPath);

			// Replace removes every occurrence of DirPath. With "C:\d" as DirPath, "C:\d\x.txt"
			// becomes "\x.txt".
			int i = 0;

			//loop through array
			foreach(string File in aryFiles) {
				//strip off the base path
				aryFiles[i] = aryFiles[i].Replace(DirPath, "");
				i++;
			}

			return aryFiles;
		}


		/// <summary>
		/// Returns a recursive look at all the files inside a directory and the parent directory next in the list 
		/// </summary>

		public static string[] GetFilesRelativeIncludeRoot(string DirPath) {

			if(Directory.Exists(DirPath) == false) {
				return new string[0];
			}


			// The folder's own name is prefixed, so "C:\d\x.txt" becomes "d\x.txt".
			DirectoryInfo Dir = new DirectoryInfo(DirPath);
			//get all the files in the current folder
			string[] aryFiles = GetFiles(DirPath);

			int i = 0;

			//loop through array
			foreach(string File in aryFiles) {
				//strip off the base path
				aryFiles[i] = Dir.Name + aryFiles[i].Replace(DirPath, "");
				i++;
			}

			return aryFiles;
		}


        public static string[] GetFileNames(string DirPath) {

            //get all the files in the current folder
			string[] aryFiles = GetFiles(DirPath);

			// Names only, so the same name found in different folders appears more than once.
			int i = 0;

			//loop through array
			foreach(string File in aryFiles) {
				//strip off the parent directories
                aryFiles[i] = Path.GetFileName(File);
				i++;
			}

			return aryFiles;

		}

		/// <summary>
		/// Array1's items come first. Neither input is changed.
		/// </summary>
		public static string[] ExpandStringArray(string[] Array1, string[] Array2) {
			string[] ary = new string[Array1.GetLength(0) + Array2.GetLength(0)];

			//fill in the elements from 1
			int i = 0;
			foreach(string Str in Array1) {
				ary[i] = Str;
				i++;
			}

			//copy in the elements from second array
			foreach(string Str in Array2) {
				ary[i] = Str;
				i++;
			}

			return ary;
		}

		public static string[] ExpandStringArray(string[] Array1, string Element) {
			string[] ary = new string[Array1.GetLength(0) + 1];

			//fill in the elements from 1
			int i = 0;
			foreach(string Str in Array1) {
				ary[i] = Str;
				i++;
			}

			//copy in the last element
			ary[i] = Element;

			return ary;
		}


        public static void RenameFiles(string[] Files) {
            
            // Each file is renamed in its own folder to its index plus the text after the last
            // dot. For example, "C:\d\photo.jpg" at index 3 becomes "C:\d\3.jpg". If the target
            // already exists the file is skipped, but the index still advances.
            int i = 0; 

            foreach(string Str in Files) {

                String strFilePath =  GetStringBefore(Str, "\\"); 
                String strExt = GetStringAfter(Str, "."); 

                String strNewPath = strFilePath + "\\" + i + "." + strExt;
                
                if(File.Exists(strNewPath) == false)
                    System.IO.File.Move(Str, strNewPath);

                i++;
            }
        }


		/// <summary>
		/// Returns the first line of a file that contains a certain substring
		/// </summary>

		public static string StringExtract(string File, string SearchText) {

			//open up the file
			StreamReader objStream = System.IO.File.OpenText(File);

			string strLine = "";

			// Returns the first line that contains SearchText, or "" if the file ends without a
			// match.
			while(strLine == "") {
				strLine = objStream.ReadLine();

				//check that the line is not empty, return empty string if it is
				if (strLine == null) {
					objStream.Close();
					return "";
				}

				//check if line has string
				if(strLine.IndexOf(SearchText) < 0)
					strLine = "";
			}

			objStream.Close();
			return strLine;

		}

		public static void SearchFilesForString(string SearchDir, string DestinationFile, string SearchText) {

			//open up the destination file
			StreamWriter objOutStream = File.CreateText(DestinationFile);

			try {
				//loop over the dir
				foreach(string SearchFile in Directory.GetFiles(SearchDir)) {
					// Only files directly inside SearchDir are searched. At most one line is written
					// per file, and DestinationFile is overwritten.
					string strLine = StringExtract(SearchFile, SearchText);

					if(strLine != "")
						objOutStream.WriteLine(strLine);
				}
			} finally {
				objOutStream.Close();
			}

		}


		/// <summary>
		/// Recursively copies all the files in a folder withought copying and sub-directory structure
		/// </summary>

		public static bool CopyFilesWithoutStructure(string Source, string Destination) {

			//create the destination directory if it doesn't exit
			if(Directory.Exists(Destination) == false)
				Directory.CreateDirectory(Destination);

			foreach(string SourceDir in Directory.GetDirectories(Source)) {

				//recursive call
				CopyFilesWithoutStructure(SourceDir, Destination);

			}

			//copy over files
			foreach(string SourceFile in Directory.GetFiles(Source)) {
				// Everything lands flat in Destination. Files with the same name overwrite
				// each other, and the last one copied wins.
				File.Copy(SourceFile, Destination + "\\" + Path.GetFileName(SourceFile), true);
			}

			return true;
		}

        public static void SelectItemsInCheckedListBox(CheckedListBox CHL, XmlDocument XMLDoc, string XPath)
        {
            // The XPath should select attribute or text nodes, whose Value is matched against the
            // item text. Values not present in the list are ignored.
            XmlNodeList nodeList = XMLDoc.SelectNodes(XPath);

            foreach(XmlNode SelectedItem in nodeList)
            {
                if(CHL.Items.Contains(SelectedItem.Value.ToString()))
                {
                    CHL.SetItemChecked(CHL.Items.IndexOf(SelectedItem.Value.ToString()), true);
                }
            }
        }

        /// <summary>
        /// Gets the lowest common directory among a string array of paths
        /// </summary>

        public static string GetLowestCommonDirectory(string[] aryPaths) {
            bool found = false;
            // Needs at least one path. With "C:\a\b\x.txt" and "C:\a\c\y.txt" this returns
            // "C:\a\", always ending with a backslash.
            int intElements = GetNumberOfOccurances(aryPaths[0], "\\");
            
            foreach(string Str in aryPaths)
            {
                if(GetNumberOfOccurances(Str, "\\") < intElements)
                    intElements = GetNumberOfOccurances(Str, "\\");
            }

            string CmpStr = "";

            for(int i = 0 ; i < intElements ; i++)
            {
                if(!found)
                {
                    CmpStr = "";

                    foreach(string Str in aryPaths)
                    {
                        if(!found)
                        {
                            if(CmpStr == "")
                                CmpStr = GetStringBefore(Str, "\\", i+1);

                            if(CmpStr != GetStringBefore(Str, "\\", i+1))
                            {
                                found = true;
                                CmpStr = GetStringBefore(Str, "\\", i);
                            }
                        }                           
                    }
                }   
            }
            return CmpStr + "\\";
        }


        // blnDeleteTempFile should be set to false if you want to access this file later.
        // This is only to be used with files that are locked by other processes.  A copy of the
        // the file is made and read

        public static string GetStringFromLockedFile (string strFile, bool blnDeleteTempFile)
        {
            if (File.Exists(strFile) == false)
                return "";

            //copy the file and return the string
            string strTempFile = strFile + "COPY";
            File.Copy(strFile, strTempFile, true);

            StreamReader objReader = new StreamReader(strTempFile);
            string strText = objReader.ReadToEnd();
            objReader.Close();

            if (blnDeleteTempFile) 
                File.Delete (strTempFile);            

            return strText;

        }
	}
}
