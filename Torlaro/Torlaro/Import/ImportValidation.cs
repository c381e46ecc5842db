using Mesa;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Data.SqlClient;

using MesaUtilities;

namespace Torlaro.Import
{
	public class ImportValidation
	{
		#region CSV methods

		/// <summary>
		/// Gets a list of mapping fields for validating the columns found in the CSV file.
		/// <para>Can return null if the CSV file is not found.</para>
		/// </summary>
		/// <param name="csvFilePath">The full path of the CSV file to validate.</param>
		/// <param name="errors">Any column errors that were found.</param>
		/// <returns>The list of mapping fields created from the column headers in the CSV file.</returns>
		public static List<FieldExpression> ValidateCsvColumns( string csvFilePath, out List<ImportColumnError> errors )
		{
			string csvDirPath = System.IO.Path.GetDirectoryName( csvFilePath );

			List<string> columnList = null;
			try
			{
				string csvFileName = System.IO.Path.GetFileName( csvFilePath );
				// The Jet text driver treats the CSV's directory as the database and the file name
				// as the table, so the connection uses the directory and the query names the file.
				using ( OleDbConnection oleDbConn = new OleDbConnection( UploadToSql.GetJetConnectionStringCsv( csvDirPath, false ) ) )
				{
					oleDbConn.Open();

					string csvHeaderQuery = string.Format( "SELECT TOP 1 * from [{0}]", csvFileName );

					// delete any schema file to force the OLE DB driver to detect the column names.
					UploadToSql.DeleteSchemaFile( csvDirPath );

					int fieldIndex = 0;
					OleDbCommand oleDbCmd = new OleDbCommand( csvHeaderQuery, oleDbConn );
					// The first read only counts the columns; SchemaOnly returns no rows.
					using ( OleDbDataReader dataReader = oleDbCmd.ExecuteReader( CommandBehavior.SchemaOnly ) )
					{
						fieldIndex = dataReader.FieldCount;
					}

					columnList = new List<string>();

					// Generic names Col0, Col1, ... are written into the schema file so the driver
					// keeps the header row as data and reads every column as text.
					for ( int i = 0; i < fieldIndex; i++ )
					{
						columnList.Add( string.Format( "Col{0}", i ) );
					}

					//create a schema file that makes the OLE DB driver convert all columns to text
					UploadToSql.CreateSchemaFile( columnList, csvDirPath, csvFileName, false );

					// Reset so that a file with no rows leaves the list null, and the list
					// overload then returns null.
					columnList = null;
					//Get the columns in the CSV file (using the OLE DB driver)
					OleDbCommand oleDbDataCmd = new OleDbCommand( csvHeaderQuery, oleDbConn );
					using ( OleDbDataReader dataReader = oleDbDataCmd.ExecuteReader() )
					{
						// With generated column names the first record is the header row, so its
						// values are the real column names.
						if ( dataReader.Read() ) //only get 1 record to speed things up
						{
							columnList = new List<string>( dataReader.FieldCount );
							for ( int c = 0; c < dataReader.FieldCount; c++ )
							{
								columnList.Add( MesaUtilsBase.ParseString( dataReader[c] ).Trim() );
							}
						}
					}

					return ValidateCsvColumns( columnList, out errors );
				}
			}
			finally
			{
				// Runs even if opening or reading fails, so the generated schema file never stays
				// next to the CSV.
				UploadToSql.DeleteSchemaFile( csvDirPath );
			}
		}

		/// <summary>
		/// Validates a list of columns.  Updates the column names if they are already used.
		/// </summary>
		/// <param name="columnList">The list of strings containing column headers to validate.</param>
		/// <param name="errors">The list of errors that will be recorded for each column.</param>
		/// <returns></returns>
		public static List<FieldExpression> ValidateCsvColumns( List<string> columnList, out List<ImportColumnError> errors )
		{
			errors = new List<ImportColumnError>();
			// A null or empty list returns null, while errors is always a non-null list.
			if ( columnList != null && columnList.Count > 0 )
			{
				List<FieldExpression> returnList = new List<FieldExpression>( columnList.Count );
				string columnName;
				int duplicateCount;
				Dictionary<string, List<int>> duplicateList = new Dictionary<string, List<int>>();
				List<int> nameIndexList;
				FieldExpression mapField;
				List<int> blankColumnIndices = new List<int>();
				for ( int k = 0; k < columnList.Count; k++ )
				{
					columnName = columnList[k];

					if ( k == 0 && MesaUtilsBase.StringsAreEqual( columnName, "'ID" ) )
					{ //hack to remove the "'" from this weird column name.
						columnName = columnName.Remove( 0, 1 );
					}

					mapField = new FieldExpression()
					{
						DisplayName = columnName,
						DataType = typeof( string ),
						TableName = "ImportTable", //add a table name so we know what table this relates to.
						TableDisplayName = "ImportTable",
						IsStaticString = false
					};

					//check for an empty column name.  Temporarily call it a duplicate so we can handle it and get away.
					if ( string.IsNullOrEmpty( columnName ) )
					{
						// Blank headers are renamed "Blank" so they go through the duplicate
						// numbering, e.g. two blank columns become "Blank" and "Blank_2".
						blankColumnIndices.Add( k );
						columnName = "Blank";
					}

					//Check for duplicate column names
					if ( duplicateList.ContainsKey( columnName ) )
					{
						nameIndexList = duplicateList[columnName];
					}
					else
					{
						nameIndexList = new List<int>();
						duplicateList.Add( columnName, nameIndexList );
					}

					// The first use of a name keeps it; later ones get a suffix from the count so
					// far, e.g. a third "Name" becomes "Name_3".
					duplicateCount = nameIndexList.Count;

					if ( duplicateCount > 0 )
					{
						columnName = string.Format( "{0}_{1}", columnName, duplicateCount + 1 );
					}

					mapField.Field = columnName;

					// Indices are added after the suffix is chosen, so the count seen above is the
					// number of earlier columns sharing the name.
					nameIndexList.Add( k );

					returnList.Add( mapField );
				}

				//add the blank columns error in now that we've handled these columns.
				if ( blankColumnIndices.Count > 0 )
				{
					errors.Add( new ImportColumnError()
					{
						ErrorType = ImportColumnErrorType.EmptyColumns,
						ColumnIndices = blankColumnIndices
					} );
				}

				//add any duplicate columns to the error list
				foreach ( string key in duplicateList.Keys )
				{
					nameIndexList = duplicateList[key];
					if ( nameIndexList.Count > 1 )
					{
						if ( blankColumnIndices.Count > 0 )
						{
							//remove any blank columns since we should have an error reported for them already
							for ( int i = nameIndexList.Count - 1; i >= 0; i-- )
							{
								// Blank columns are already reported as EmptyColumns, so they are
								// dropped from duplicate reports; a "Blank" group only counts when
								// at least two real headers were named "Blank".
								if ( blankColumnIndices.Contains( nameIndexList[i] ) )
								{
									nameIndexList.RemoveAt( i );
								}
							}
						}

						if ( nameIndexList.Count > 1 )
						{
							//we have more than 1 column with this duplicate name.  Report an error and update these columns on the valid list.
							errors.Add( new ImportColumnError()
							{
								ErrorType = ImportColumnErrorType.DuplicateColumnName,
								ColumnName = key,
								ColumnIndices = nameIndexList
							} );
						}
					}
				}
				return returnList;
			}
			return null;
		}
		#endregion CSV methods

		#region Mapped Data Validation

		/// <summary>
		/// Validates source data stored in the ImportTable using the data type for the destination field (e.g. - DateTime fields).
		/// </summary>
		/// <param name="loggedInUser"></param>
		/// <param name="map"></param>
		/// <returns>
		/// null if no data validation errors occur
		/// or a list of validation errors.
		/// </returns>
		public static List<ImportDataError> ValidateImportData( LoggedInUser loggedInUser, MappingObject map, Guid progressId )
		{
			List<ImportDataError> returnList = null;
			// Progress is cleared first so an earlier run's status for the same id does not show.
			TorlaroServerData.ClearProcessStatus( loggedInUser, progressId );
			TorlaroServerData.SetProcessStatus( loggedInUser, progressId, 0, "Validating import data." );
			// With no map or no import objects the result is null, not an empty list.
			if ( map != null && map.ImportObjects != null && map.ImportObjects.Count > 0 )
			{
				returnList = new List<ImportDataError>();

				List<string> dateColumns = new List<string>();
				List<string> yesNoColumns = new List<string>();

				ImportObjectNew importObj;
				FieldMap importField;
				ImportDataError dataValError;

				TorlaroServerData.SetProcessStatus( loggedInUser, progressId, 0, "Finding date fields." );

				for ( int i = 0; i < map.ImportObjects.Count; i++ )
				{
					importObj = map.ImportObjects[i];
					for ( int f = 0; f < importObj.FieldMappings.Count; f++ )
					{
						importField = importObj.FieldMappings[f];
						// Static strings are literal values, not column names, so they are checked
						// once here rather than against every row.
						if ( importField.SourceField.IsStaticString ) //static strings are of a specific type
						{
							dataValError = ValidateStaticImportField( loggedInUser, importField );
							if ( dataValError != null )
							{
								returnList.Add( dataValError );
							}
						}
						else if ( FieldMap.ValidSourceField( importField ) )
						{
							//is this field a date field, and is it in our source spreadsheet?
							if ( DataDictionary.ItemCtsTypeGet( loggedInUser.mesaDAL, importField.ObjectType, importField.FieldType ) == typeof( DateTime ) )
							{
								// One column can feed several fields; each is checked only once.
								if ( !dateColumns.Contains( importField.SourceField.Field ) )
								{
									dateColumns.Add( importField.SourceField.Field );
								}
							}

							//is this field a YesNo field, and is it in our source spreadsheet?
							if ( DataDictionary.FieldTypeGet( loggedInUser.mesaDAL, importField.ObjectType, importField.FieldType ) == FieldType.YesNoField )
							{
								if ( !yesNoColumns.Contains( importField.SourceField.Field ) )
								{
									yesNoColumns.Add( importField.SourceField.Field );
								}
							}
						}
					}
				}

				// Both passes get weight 95 starting from 5; each pass sets curPercent to its
				// start plus 95, so the yes/no pass starts at 100 and can report above 100.
				int curPercent = 5; //give it some starting percentage before Date field validation

				List<ImportDataError> dateValErrors = ValidateDateFields( loggedInUser, dateColumns, progressId, ref curPercent, 95 );

				if ( dateValErrors != null && dateValErrors.Count > 0 )
				{
					returnList.AddRange( dateValErrors );
				}

				List<ImportDataError> yesNoValErrors = ValidateYesNoFields( loggedInUser, yesNoColumns, progressId, ref curPercent, 95 );

				if ( yesNoValErrors != null && yesNoValErrors.Count > 0 )
				{
					returnList.AddRange( yesNoValErrors );
				}
			}

			return returnList;
		}

		/// <summary>
		/// Validates static strings that have associated data types for the destination table.
		/// </summary>
		/// <param name="fieldToValidate"></param>
		/// <returns>
		/// null if no error found
		/// or a validation error if static data doesn't match the data type.
		/// </returns>
		private static ImportDataError ValidateStaticImportField( LoggedInUser loggedInUser, FieldMap fieldToValidate )
		{
			if ( DataDictionary.ItemCtsTypeGet( loggedInUser.mesaDAL, fieldToValidate.ObjectType, fieldToValidate.FieldType ) == typeof( DateTime ) )
			{
				if ( MesaUtilsBase.ParseDate( fieldToValidate.SourceField.Field ) == DateTime.MinValue )
				{
					return new ImportDataError()
					{
						ErrorType = ImportDataErrorType.InvalidDate,
						StaticField = fieldToValidate
					};
				}
			}
			return null;
		}

		private static List<ImportDataError> ValidateDateFields( LoggedInUser loggedInUser, List<string> dateColumns, Guid progressId, ref int curPercent, int percentWeight )
		{
			int startingPercent = curPercent;

			TorlaroServerData.SetProcessStatus( loggedInUser, progressId, startingPercent, "Validating date fields." );
			Dictionary<string, ImportDataError> dateErrors = new Dictionary<string, ImportDataError>();
			object columnValue;
			string returnMessage;
			if ( dateColumns != null && dateColumns.Count > 0 )
			{
				// Copies keep this reader's connection separate from the shared data access
				// object, which is used again for the row count.
				MesaDAL mesaDAL = loggedInUser.mesaDAL.Copy( );
				MesaDAL mesaDAL2 = loggedInUser.mesaDAL.Copy( );

				StringBuilder colSql = new StringBuilder();
				for ( int c = 0; c < dateColumns.Count; c++ )
				{
					if ( colSql.Length > 0 )
					{
						colSql.Append( ", " );
					}
					// Closing brackets are doubled so column names with "]" stay valid bracketed
					// identifiers.
					colSql.AppendFormat( "[{0}]", dateColumns[c].Replace( "]", "]]" ) );
				}

				decimal totalRows = GetImportDataRowCount( loggedInUser );
				if ( totalRows > 0 )
				{
					// Rows are read in recordid order, so recordid grows through the loop and is
					// used for the progress figure.
					string querySql = string.Format( "SELECT {0}, [recordid] FROM [{1}] WITH (NOLOCK) ORDER BY [recordid] ", colSql, "ImportTable" );

					string columnName;

					using ( SqlDataReader dataReader = mesaDAL.RunSqlQueryReader( querySql ) )
					{
						if ( dataReader.Read() )
						{
							for ( int c = 0; c < dataReader.FieldCount; c++ )
							{
								columnName = dataReader.GetName( c );
								// Columns the provider already typed as DateTime need no text
								// parsing and are dropped from validation; the list passed in is
								// changed.
								if ( MesaUtilsBase.StringsAreEqual( dataReader.GetDataTypeName( c ), "DateTime" ) )
								{
									dateColumns.Remove( columnName ); //remove any fields that don't need validating because we let the OLE DB provider convert them already.
								}
							}

							if ( dateColumns.Count > 0 ) //as long as we still have something left to convert..
							{
								StringBuilder updateSql = new StringBuilder();
								List<string> paramNames = new List<string>();

								for ( int c = 0; c < dateColumns.Count; c++ )
								{
									columnName = dateColumns[c];
									// Parameter names drop whitespace and punctuation from the column
									// name, e.g. "Start Date" becomes "@StartDate" and "D.O.B." "@DOB".
									string paramName = string.Format( "@{0}", Regex.Replace( columnName, @"\W+", "" ) );
									paramNames.Add( paramName );

									if ( updateSql.Length > 0 )
									{
										updateSql.Append( ", " );
									}
									updateSql.AppendFormat( "[{0}] = {1} ", columnName.Replace( "]", "]]" ), paramName );
								}

								string updateSqlFinal = string.Format( "UPDATE [{0}] SET {1} WHERE [recordid] = @recordid", "ImportTable", updateSql );

								decimal recordId = 0;
								// Progress for row r is r * weight / totalRows; e.g. weight 95,
								// record 50 of 200 gives round(50 * 0.95 / 200 * 100) = 24.
								decimal percentModifier = percentWeight / (decimal)100;

								// Status is only sent when progress moves by more than a tenth of
								// the weight (at least 1) to limit server calls.
								int updateStatusPercentWeight = percentWeight / 10;
								if ( updateStatusPercentWeight <= 0 )
								{
									updateStatusPercentWeight = 1;
								}

								do
								{
									List<SqlParameter> paramList = new List<SqlParameter>( dateColumns.Count + 1 );
									recordId = MesaUtilsBase.ParseDecimal( dataReader["recordid"], -1 );
									paramList.Add( Mesa.MesaDAL.MakeInParam( "@recordid", SqlDbType.Int, 0, recordId ) );

									for ( int c = 0; c < dateColumns.Count; c++ )
									{
										columnName = dateColumns[c];

										columnValue = dataReader[columnName];
										SqlParameter connParam = Mesa.MesaDAL.MakeInParam( paramNames[c], SqlDbType.VarChar, 32, columnValue );
										paramList.Add( connParam );

										// Null values are not errors; only non-null values that do
										// not parse as dates are recorded.
										if ( columnValue != null && columnValue != DBNull.Value )
										{
											DateTime colDateValue = MesaUtilsBase.ParseDate( columnValue );
											// DateTime.MinValue marks a failed parse, so a real
											// date equal to MinValue would be reported as invalid.
											if ( colDateValue == DateTime.MinValue )
											{
												// Errors are grouped per column, each holding every
												// failing record id.
												if ( dateErrors.ContainsKey( columnName ) )
												{
													dateErrors[columnName].RecordIDs.Add( (int)recordId );
												}
												else
												{
													ImportDataError dataError = new ImportDataError()
													{
														ErrorType = ImportDataErrorType.InvalidDate,
														ColumnName = columnName
													};
													dataError.RecordIDs.Add( (int)recordId );
													dateErrors.Add( columnName, dataError );
												}
											}
											else
											{
												// A parsed date is stored in the sortable "s"
												// format, e.g. 2020-01-31T00:00:00.
												connParam.Value = colDateValue.ToString( "s" );
											}
										}

									}
									mesaDAL2.RunWork( updateSqlFinal, paramList.ToArray() );

									//update our progress bar
									int newPercent = (int)System.Math.Round( ( recordId * percentModifier ) / totalRows * 100, MidpointRounding.AwayFromZero );
									if ( newPercent > curPercent + updateStatusPercentWeight )
									{
										curPercent = newPercent;
										TorlaroServerData.SetProcessStatus( loggedInUser, progressId, curPercent, string.Empty );
									}

								}
								while ( dataReader.Read() );
							}
						}
					}
				}
			}

			returnMessage = string.Empty;
			if ( dateErrors.Count > 0 )
			{
				returnMessage = string.Format( "Date fields validated.  Found {0:N0} columns with invalid data.", dateErrors.Count );
			}
			else if ( dateColumns != null && dateColumns.Count > 0 )
			{
				returnMessage = "Date fields validated.";
			}
			else
			{
				returnMessage = "No date fields found.";
			}

			// The final status always reports the full weight for this pass, whatever was reached
			// per row.
			curPercent = startingPercent + percentWeight;

			TorlaroServerData.SetProcessStatus( loggedInUser, progressId, curPercent, returnMessage );
			if ( dateErrors.Count > 0 )
			{
				List<ImportDataError> returnList = new List<ImportDataError>( dateErrors.Count );
				foreach ( string key in dateErrors.Keys )
				{
					returnList.Add( dateErrors[key] );
				}
				return returnList;
			}

			return null;
		}


		private static List<ImportDataError> ValidateYesNoFields( LoggedInUser loggedInUser, List<string> yesNoColumns, Guid progressId, ref int curPercent, int percentWeight )
		{
			int startingPercent = curPercent;

			TorlaroServerData.SetProcessStatus( loggedInUser, progressId, startingPercent, "Validating YesNo fields." );
			Dictionary<string, ImportDataError> yesNoErrors = new Dictionary<string, ImportDataError>();
			object columnValue;
			string returnMessage;
			if ( yesNoColumns != null && yesNoColumns.Count > 0 )
			{
				MesaDAL mesaDAL = loggedInUser.mesaDAL.Copy( );
				MesaDAL mesaDAL2 = loggedInUser.mesaDAL.Copy( );

				StringBuilder colSql = new StringBuilder();
				for ( int c = 0; c < yesNoColumns.Count; c++ )
				{
					if ( colSql.Length > 0 )
					{
						colSql.Append( ", " );
					}
					colSql.AppendFormat( "[{0}]", yesNoColumns[c].Replace( "]", "]]" ) );
				}

				decimal totalRows = GetImportDataRowCount( loggedInUser );
				if ( totalRows > 0 )
				{
					string querySql = string.Format( "SELECT {0}, [recordid] FROM [{1}] WITH (NOLOCK) ORDER BY [recordid] ", colSql, "ImportTable" );

					string columnName;

					using ( SqlDataReader dataReader = mesaDAL.RunSqlQueryReader( querySql ) )
					{
						// Unlike dates, every yes/no column is checked, since there is no native
						// type to skip.
						if ( dataReader.Read() && yesNoColumns.Count > 0  ) 
						{


							StringBuilder updateSql = new StringBuilder();
							List<string> paramNames = new List<string>();

							for ( int c = 0; c < yesNoColumns.Count; c++ )
							{
								columnName = yesNoColumns[c];
								string paramName = string.Format( "@{0}", Regex.Replace( columnName, @"\s+", "" ) );
								paramNames.Add( paramName );

								if ( updateSql.Length > 0 )
								{
									updateSql.Append( ", " );
								}
								updateSql.AppendFormat( "[{0}] = {1} ", columnName, paramName );
							}

							string updateSqlFinal = string.Format( "UPDATE [{0}] SET {1} WHERE [recordid] = @recordid", "ImportTable", updateSql );

							decimal recordId = 0;
							decimal percentModifier = percentWeight / (decimal)100;

							// YesNoField sets return false if invalid values are returned
							bool valueChecked = false;

							int updateStatusPercentWeight = percentWeight / 10;
							if ( updateStatusPercentWeight <= 0 )
							{
								updateStatusPercentWeight = 1;
							}

							do
							{
								List<SqlParameter> paramList = new List<SqlParameter>( yesNoColumns.Count + 1 );
								recordId = MesaUtilsBase.ParseDecimal( dataReader["recordid"], -1 );
								paramList.Add( Mesa.MesaDAL.MakeInParam( "@recordid", SqlDbType.Int, 0, recordId ) );

								for ( int c = 0; c < yesNoColumns.Count; c++ )
								{
									columnName = yesNoColumns[c];

									columnValue = dataReader[columnName];
									SqlParameter connParam = Mesa.MesaDAL.MakeInParam( paramNames[c], SqlDbType.VarChar, 32, columnValue );
									paramList.Add( connParam );

									if ( columnValue != null && columnValue != DBNull.Value )
									{
										// The flag is set by the parse, telling whether the value
										// was recognised as yes or no.
										MesaUtilsBase.ParseBoolean( columnValue, ref valueChecked );
										if ( !valueChecked )
										{
											if ( yesNoErrors.ContainsKey( columnName ) )
											{
												yesNoErrors[columnName].RecordIDs.Add( (int)recordId );
											}
											else
											{
												ImportDataError dataError = new ImportDataError()
												{
													ErrorType = ImportDataErrorType.ImportValueIsNo,
													ColumnName = columnName
												};
												dataError.RecordIDs.Add( (int)recordId );
												yesNoErrors.Add( columnName, dataError );
											}
										}
									}

								}

								//update our progress bar
								int newPercent = (int)System.Math.Round( ( recordId * percentModifier ) / totalRows * 100, MidpointRounding.AwayFromZero );
								if ( newPercent > curPercent + updateStatusPercentWeight )
								{
									curPercent = newPercent;
									TorlaroServerData.SetProcessStatus( loggedInUser, progressId, curPercent, string.Empty );
								}

							}
							while ( dataReader.Read() );
						}
					}
				}
			}

			returnMessage = string.Empty;
			if ( yesNoErrors.Count > 0 )
			{
				returnMessage = string.Format( "YesNo fields validated.  Found {0:N0} columns with invalid data.", yesNoErrors.Count );
			}
			else if ( yesNoColumns != null && yesNoColumns.Count > 0 )
			{
				returnMessage = "YesNo fields validated.";
			}
			else
			{
				returnMessage = "No YesNo fields found.";
			}

			curPercent = startingPercent + percentWeight;

			TorlaroServerData.SetProcessStatus( loggedInUser, progressId, curPercent, returnMessage );
			if ( yesNoErrors.Count > 0 )
			{
				List<ImportDataError> returnList = new List<ImportDataError>( yesNoErrors.Count );
				foreach ( string key in yesNoErrors.Keys )
				{
					returnList.Add( yesNoErrors[key] );
				}
				return returnList;
			}

			return null;
		}


		/// <summary>
		/// Returns 0 when the count cannot be parsed, which makes the validation passes skip the
		/// row scan.
		/// </summary>
		private static int GetImportDataRowCount( LoggedInUser loggedInUser )
		{
			string rowCountSql = string.Format( "SELECT COUNT(*) FROM [{0}] ", "ImportTable" );
			return MesaUtilsBase.ParseInteger( loggedInUser.mesaDAL.ExecuteScalar( rowCountSql ), 0 );
		}
		#endregion Mapped Data Validation
	}
}
