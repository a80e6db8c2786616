using System;
using System.Collections;
using System.Data;

using Topos.DatabaseTypes;
using Topos.TPDataTier;

namespace DraveZo.Data
{
	/// <summary>
	/// Builds the rows of a data table field by field.
	/// </summary>
	public class MakeDataTbl
	{
		private DataTable	mDataTbl;
		private	ArrayList	mDbFields;
		/// <summary>
		/// Index of the next registered field that AddData fills in the current record; NewRecord
		/// resets it to 0.
		/// </summary>
		private int		mDBFieldCnt;
		
		private DataRow	mNewRow;

		public MakeDataTbl(DataTable dataTbl)
		{
			mDataTbl = dataTbl;
			mDbFields = new ArrayList();
		}

		public int FieldCnt
		{
			get { return mDBFieldCnt; }
		}

		public int TotalFieldCnt
		{
			get { return mDbFields.Count; }
		}
		public void AddPrimKeyCol(
			string field,
			bool autoInc,
			bool unique)
		{
			return;
		}

		// Inserts the new column into the first position
		public void InsertCol(string colName, string type, bool allowNull)
		{
			// Columns added here get no DBField entry, so AddData never fills them.
			DataColumn	dataCol = new DataColumn();

			// Type.GetType needs a full type name such as "System.Double".
			dataCol.DataType = System.Type.GetType(type);
			dataCol.AllowDBNull = allowNull;
			if (allowNull == true)
			{
				dataCol.DefaultValue = null;
			}
			dataCol.ColumnName = colName;

			// Add it to the table
			mDataTbl.Columns.Add(dataCol);
		}

		public void AddCol(string colName, string type, bool allowNull)
		{
			if (colName == null)
				throw new DataTierException("Can not add a column with a null column name");

			// You can safely call this as many times as you need, no error will occur if it
			// already exists.  Just get what the current index is.
			if (mDataTbl.Columns.Contains(colName) == false)
			{
				DataColumn	dataCol = new DataColumn();

				dataCol.DataType = System.Type.GetType(type);
				dataCol.AllowDBNull = allowNull;
				if (allowNull == true)
				{
					dataCol.DefaultValue = null;
				}
				dataCol.ColumnName = colName;

				// Add it to the table
				mDataTbl.Columns.Add(dataCol);
			}

			int	columnIndex;
			columnIndex = mDataTbl.Columns.IndexOf(colName);

			// A field is registered on every call, even when the column already existed. Calling
			// AddCol twice with one name therefore gives two fields that both write to that
			// column.
			DBField	newField = new DBField(columnIndex, colName);
			mDbFields.Add(newField);

		}

		public void NewRecord()
		{
			// Reset this counter too
			mDBFieldCnt = 0;

			// Make a new row.
			mNewRow = mDataTbl.NewRow();
		}

		public void NewRecordEnd()
		{
			// Only add it if it is supposed to exist
			if(mNewRow != null)
				mDataTbl.Rows.Add(mNewRow);
		}
		
		/// <summary>
		/// Values go into fields in the order AddCol registered them, one field per call. NewRecord
		/// must run first so mNewRow exists. Past the last field this throws instead of wrapping.
		/// </summary>
		public void AddData(string data)
		{
			if (mDBFieldCnt < mDbFields.Count)
			{
				DBField field = (DBField) mDbFields[mDBFieldCnt];
				mDBFieldCnt ++;
			
				// Get the column
				int	columnIndex;
				columnIndex = field.GetOrdinal;

				// Add data to the row.
				mNewRow[columnIndex] = data;
			}
			else
			{
				throw new DataTierException("Tried to add a data point past the number of columns supported");
			}
		}

		public void AddData(double data)
		{
			if (mDBFieldCnt < mDbFields.Count)
			{
				DBField field = (DBField) mDbFields[mDBFieldCnt];
				mDBFieldCnt ++;
			
				// Get the column
				int	columnIndex;
				columnIndex = field.GetOrdinal;

				// Add data to the row.
				mNewRow[columnIndex] = data;
			}
			else
			{
				throw new DataTierException("Tried to add a data point past the number of columns supported");
			}
		}

		public void AddData(object data)
		{
			if (mDBFieldCnt < mDbFields.Count)
			{
				DBField field = (DBField) mDbFields[mDBFieldCnt];
				mDBFieldCnt ++;
			
				// Get the column
				int	columnIndex;
				columnIndex = field.GetOrdinal;

				// Add data to the row.
				mNewRow[columnIndex] = data;
			}
			else
			{
				throw new DataTierException("Tried to add a data point past the number of columns supported");
			}
		}
	}
}
