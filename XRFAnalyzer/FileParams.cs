/*
 * Holds a session's file-reading state as a serializable parameter object: the current filename
 * and root path, a list of data files that can be ordered by last-write time, a line count and a
 * sample index, an end-of-file line count per file, and a list of header line numbers read through
 * a movable cursor. Save writes the whole object with BinaryFormatter and turns serialization
 * failures into BSTierException. FileDateSorter supplies the ordering used by FileListSort.
 */
using System;
using Sherpa.SherpaBSTier;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Topos.ToposExceptions;

namespace DraveZo.Data
{
	[Serializable]
	public class FileParams : BrowserSelectBaseParam , ISerializable
	{
		#region Private data members
		string mFilename;
		string mRootPath;
		System.Collections.ArrayList mFileList;
		int mLineCnt;
		int mSampleIdx;
        // this contains the last byte offset of the file
        System.Collections.Hashtable mEOFLineCnt;
        private bool mIsGetAll;
        // this contains the beginning byte offset of the header
        private System.Collections.ArrayList mHeaderLineCnt;
        /// <summary>
        /// Cursor into mHeaderLineCnt for HeaderLineCntGetNext and HeaderLineCntPutBack; only
        /// HeaderLineCntClear resets it.
        /// </summary>
        private int mHeaderLineCntIdx;
		#endregion

		#region Constructors
		public FileParams()
		{
			mFileList = new System.Collections.ArrayList();
            mEOFLineCnt = new System.Collections.Hashtable();
            mHeaderLineCnt = new System.Collections.ArrayList();
		}

		/// <summary>
		/// Deserialization constructor: the base restores its own state, while this class's
		/// collections start empty and its other fields keep their defaults, matching
		/// GetObjectData, which writes only base data.
		/// </summary>
		protected FileParams(SerializationInfo info, StreamingContext ctxt) :
			base (info, ctxt)
		{
			mFileList = new System.Collections.ArrayList();
            mEOFLineCnt = new System.Collections.Hashtable();
            mHeaderLineCnt = new System.Collections.ArrayList();
        }
		#endregion

		#region Serialization 
		
		public override void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
			base.GetObjectData(info, ctxt);
		}

		#endregion

		#region Data Members

		public string Filename
		{
			get {return mFilename;}
			set {mFilename = value;}
		}

		public string RootPath
		{
			get { return mRootPath; }
			set { mRootPath = value; }
		}

		public int LineCnt
		{
			get { return mLineCnt; }
			set { mLineCnt = value; }
		}

		public int SampleIdx
		{
			get { return mSampleIdx; }
			set { mSampleIdx = value; }
		}


        public System.Collections.ArrayList GetFileList
        {
            get
            {
                return mFileList;
            }

        }

        public int GetFileCount
        {
            get
            {
                return mFileList.Count;
            }
        }


        public bool IsGetAll
        {
            get { return mIsGetAll; }
            set { mIsGetAll = value; }
        }
	
		#endregion




		#region Methods

        public void FileListClear()
        {
            if (mFileList != null)
            {
                mFileList.Clear();
               
            }
        }

        public void FileListAdd(string file)
        {
            mFileList.Add(file);
        }

        public void FileListSort()
        {
            // Sorts the list in place by each file's last-write time, oldest first, so every entry
            // must be a string path.
            mFileList.Sort(new FileDateSorter());
        }

        public void EOFLineCntClear()
        {
            if (mEOFLineCnt != null)
            {
                mEOFLineCnt.Clear();
            }
            else
                mEOFLineCnt = new System.Collections.Hashtable();
            
        }

        public void EOFLineCntAdd(string filename, int eofLineCnt)
        {
            // Hashtable.Add throws ArgumentException if the filename is already present, so clear
            // the table before adding the same file again.
            mEOFLineCnt.Add(filename, eofLineCnt);

        }

        /// <summary>
        /// Returns -1 when the filename has no entry, so callers can tell an unknown file apart
        /// from a stored count.
        /// </summary>
        public int GetEOFLineCnt(string filename)
        {
            int lineCnt = -1;
            object cnt = mEOFLineCnt[filename];
            
            if (cnt != null)
            {
                lineCnt = (int)cnt;
            }
            return lineCnt;

        }
        public void HeaderLineCntAdd(int lineNum)
        {
            mHeaderLineCnt.Add(lineNum);
        }

        public void HeaderLineCntClear()
        {
            mHeaderLineCnt.Clear();
            mHeaderLineCntIdx = 0;
        }

        /// <summary>
        /// Hands out header line numbers in insertion order and returns -1 once they are used up;
        /// for example, with 10 and 50 stored it yields 10, then 50, then -1.
        /// </summary>
        public int HeaderLineCntGetNext()
        {
            if (mHeaderLineCnt.Count > 0)
            {
                if (mHeaderLineCntIdx < mHeaderLineCnt.Count)
                {
                    return (int)mHeaderLineCnt[mHeaderLineCntIdx++];
                }
            }
            return -1;

        }

        /// <summary>
        /// Steps the cursor back one so the last value is returned again, but never below 0; after
        /// the -1 above, PutBack followed by GetNext yields 50.
        /// </summary>
        public void HeaderLineCntPutBack()
        {
            if (mHeaderLineCntIdx != 0)
                mHeaderLineCntIdx--;
        }

		public override void Save(System.IO.Stream stream)
		{
			// The catch order matters: SerializationException and TargetInvocationException both
			// derive from SystemException, so they must come before that catch.
			try
			{
				BinaryFormatter fmt = new BinaryFormatter();
				fmt.Serialize(stream, this);
			}
			catch (SerializationException sErr)
			{
				throw new Topos.ToposExceptions.BSTierException("Failed Saving Session Query params", sErr);
			}
			catch (System.Reflection.TargetInvocationException tErr)
			{
				throw new Topos.ToposExceptions.BSTierException("Failed Saving Session Query params", tErr);
			}
			catch (SystemException sysErr)
			{
				throw new Topos.ToposExceptions.BSTierException("Failed Saving Session Query Params", sysErr);
			}
		}
		#endregion
	}
    #region FileDateSorter

    public class FileDateSorter : System.Collections.IComparer
    {
        #region IComparer Members

        int System.Collections.IComparer.Compare(object x, object y)
        {	
                      
            string f1, f2;

            f1 = (string)x;
            f2 = (string)y;

            // Files are compared by last-write time only, so files with equal times compare as
            // equal and their relative order is not fixed.
            DateTime t1 = System.IO.File.GetLastWriteTime(f1);
            DateTime t2 = System.IO.File.GetLastWriteTime(f2);

            // this sorts the dates from earliest to latest

            return t1.CompareTo(t2);
           

        }
        #endregion
    }
    #endregion
}
