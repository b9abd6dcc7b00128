using System.Collections;
using UnityEngine;

/// <summary>
/// Excel Import helper class based on tab separated text.
/// </summary>
public class GExcel {
	/// <summary>
	/// Rows are kept in order; rows are also keyed by one column's value when a key column is
	/// given.
	/// </summary>
	class ExcelSheet {
		public ArrayList		excelDataList;
		public Hashtable		excelDataTable;
		
		public ExcelSheet ()
		{
			excelDataList = new ArrayList();
			excelDataTable = null;
		}
	}
	
	//---------------------------------------------
	// Private variable
	//---------------------------------------------
	private Hashtable	excelSheetsTable;
	
	//---------------------------------------------
	// Private function
	//---------------------------------------------
	private GExcel () {
		excelSheetsTable = new Hashtable();
	}
	
	/// <summary>
	/// Lazily created shared instance; every sheet lives in this one table for the whole session.
	/// </summary>
	private static GExcel _excel = null;
	private static GExcel ex () {
		if (_excel == null) {
			_excel = new GExcel();
		}
		
		return _excel;
	}
	
	//---------------------------------------------
	// Public function
	//---------------------------------------------
	/// <summary>
	/// Add a sheet.
	/// sheetKey: Key of sheet
	/// textAssetResourcePath: TextAsset .csv file path, e.g. Excels/Character, this will auto unload while add completed.
	/// keyColumnIndex: The index of the column to create a lookup table, if you want get data through index, you can just let keyColumnIndex = -1.
	/// </summary>
	public static void addSheet(string sheetKey, string textAssetResourcePath, int keyColumnIndex = -1) {
		// Adding a key that already exists does nothing, and the resource is not even loaded.
		if (ex().excelSheetsTable.Contains(sheetKey)) {
			return;
		}
		
		TextAsset textAsset = (TextAsset)Resources.Load(textAssetResourcePath);
		addSheet(sheetKey, textAsset, keyColumnIndex);
		Resources.UnloadAsset(textAsset);
	}
	
	/// <summary>
	/// Add a sheet.
	/// sheetKey: Key of sheet
	/// textAsset: TextAsset .csv file.
	/// keyColumnIndex: The index of the column to create a lookup table, if you want get data through index, you can just let keyColumnIndex = -1.
	/// </summary>
	public static void addSheet(string sheetKey, TextAsset textAsset, int keyColumnIndex = -1) {
		if (ex().excelSheetsTable.Contains(sheetKey)) {
			return;
		}
		
		// Split data
		string[] strs = textAsset.text.Split('\t');
		
		// Layout the data
		int columns = int.Parse(strs[1]);
		ExcelSheet excelSheet = new ExcelSheet();
		if (keyColumnIndex != -1) {
			excelSheet.excelDataTable = new Hashtable();
		}
		
		// First strs contains lines+columns attributes, so start counter=2
		int rows = 0;
		int counter = 0;
		string[] currentRow = null;
		for (int i=2; i<strs.Length; i++) {
			if (currentRow == null) {
				currentRow = new string[columns];
			}
			
			currentRow[counter] = strs[i];
			counter++;
			
			// Cells are dealt into rows of exactly that many columns; a trailing partial row is
			// discarded.
			if (counter >= columns) {
				// Add to ArrayList
				excelSheet.excelDataList.Add(currentRow);
				
				// Add to Hashtable
				if (keyColumnIndex != -1) {
					// Hashtable.Add throws on a repeated key value, so the key column must be
					// unique.
					excelSheet.excelDataTable.Add(currentRow[keyColumnIndex], currentRow);
				}
				
				
				currentRow = null;
				counter = 0;
				rows++;
			}
		}
		
		ex().excelSheetsTable.Add(sheetKey, excelSheet);
	}
	
	public static void removeSheet(string sheetKey) {
		ex().excelSheetsTable.Remove(sheetKey);
	}
	
	public static void clearSheets() {
		ex().excelSheetsTable.Clear();
	}
	
	public static int getSheetCount() {
		return ex().excelSheetsTable.Count;
	}
	
	public static int getRowCount(string sheetKey) {
		// An unknown sheetKey yields null from the Hashtable, so these getters throw on it.
		return ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataList.Count;
	}
	
	public static int getColCount(string sheetKey) {
		ArrayList excelDataList = ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataList;
		if (excelDataList.Count == 0) {
			return 0;
		}
		
		string[] currentRow = (string[])excelDataList[0];
		return currentRow.Length;
	}
	
	public static string[] getStrData(string sheetKey, int rowIndex) {
		ArrayList excelDataList = ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataList;
		return (string[])excelDataList[rowIndex];
	}
	
	/// <summary>
	/// Works only for sheets added with a keyColumnIndex; otherwise the table is null.
	/// </summary>
	public static string[] getStrData(string sheetKey, string rowKey) {
		Hashtable excelDataTable = ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataTable;
		return (string[])excelDataTable[rowKey];
	}
	
	public static string getStrData(string sheetKey, int rowIndex, int colIndex) {
		ArrayList excelDataList = ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataList;
		string[] currentRow = (string[])excelDataList[rowIndex];
		return currentRow[colIndex];
	}
	
	public static string getStrData(string sheetKey, string rowKey, int colIndex) {
		Hashtable excelDataTable = ((ExcelSheet)ex().excelSheetsTable[sheetKey]).excelDataTable;
		string[] currentRow = (string[])excelDataTable[rowKey];
		return currentRow[colIndex];
	}
	
	public static int getIntData(string sheetKey, int rowIndex, int colIndex) {
		string returnData = getStrData(sheetKey, rowIndex, colIndex);
		// A null cell reads as 0; text that is not a number makes int.Parse throw.
		return (returnData == null) ? 0 : int.Parse(returnData);
	}
	
	public static int getIntData(string sheetKey, string rowKey, int colIndex) {
		string returnData = getStrData(sheetKey, rowKey, colIndex);
		return (returnData == null) ? 0 : int.Parse(returnData);
	}
	
	public static float getFloatData(string sheetKey, int rowIndex, int colIndex) {
		string returnData = getStrData(sheetKey, rowIndex, colIndex);
		// Parsed with the invariant culture, so the sheet's decimal point reads alike on every device.
		return (returnData == null) ? 0.0f : float.Parse(returnData, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public static float getFloatData(string sheetKey, string rowKey, int colIndex) {
		string returnData = getStrData(sheetKey, rowKey, colIndex);
		return (returnData == null) ? 0.0f : float.Parse(returnData, System.Globalization.CultureInfo.InvariantCulture);
	}
}
