/*
 * Builds three Excel reports for the current event through Office interop and saves each one as an
 * .xlsx file in the data folder. Each public method follows the same sequence: show a wait cursor,
 * make sure the folder exists, start a hidden Excel instance with alerts off, prepare the workbook
 * with addSuperHeader and addHeaderBordure, fill one sheet, autofit the columns and save. The
 * finally block then closes the workbook, quits Excel, calls ReleaseComObject and restores the
 * cursor. The data comes from the DataAccessService singleton for clubs and licensees, and from
 * ResultService.ComputeLicensedResult for points.
 */
using GalneRio.Helpers;
using GalneRio.Model;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Excel = Microsoft.Office.Interop.Excel;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace GalneRio.Service
{
	public static partial class ExcelService
	{
		/// <summary>
		/// Génère le fichier excel de la liste des clubs
		/// </summary>
		public static void GenerateClubList()
		{
			// The wait cursor is cleared by setting Mouse.OverrideCursor back to null in the
			// finally block at the end of the method.
			Mouse.OverrideCursor = Cursors.Wait;

			String dataFolder = XMIDataAccessService.Instance.DataFolder;
			// The file name includes the event name, so an event named "Spring Cup" produces "Club
			// List Spring Cup.xlsx". A second run for the same event writes to the same path.
			String fichierSortie = "Club List " + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";

			// The folder is created when it is missing so that SaveAs has a target directory.
			DirectoryInfo info = new DirectoryInfo(dataFolder);
			if (!info.Exists)
			{
				info.Create();
			}

			FileInfo file = new FileInfo(dataFolder + "\\" + fichierSortie);

			Microsoft.Office.Interop.Excel.Application wapp = new Microsoft.Office.Interop.Excel.Application();
			// With alerts turned off, SaveAs replaces an existing file of the same name without
			// asking.
			wapp.DisplayAlerts = false;
			Workbook wb = wapp.Workbooks.Add(Type.Missing);
			Worksheet ws = (Worksheet)wb.Worksheets[1];
			Sheets wss = null;
			Int32 rowIndex = 1;

			// These calls run before any cell is given the "HeaderBordure" style name used below.
			addSuperHeader(wb);
			addHeaderBordure(wb);

			wss = wb.Sheets;
			// The second argument of Worksheets.Add is the After position, so the new ClubList
			// sheet is placed after the first sheet and the default sheet stays in the workbook.
			ws = (Worksheet)wb.Worksheets.Add(Type.Missing, wss[1], Type.Missing, XlSheetType.xlWorksheet);
			ws.Name = "ClubList";

			// In Excel header codes, "&18" sets the font size to 18, and "&P / &N" prints the
			// current page number over the total page count.
			ws.PageSetup.CenterHeader = "&18Club List " + DataAccessService.Instance.CurrentEvent.Name;
			ws.PageSetup.RightFooter = "&P / &N";
			ws.PageSetup.BottomMargin = 60;
			ws.PageSetup.TopMargin = 35;
			ws.PageSetup.LeftMargin = 0.64;
			ws.PageSetup.RightMargin = 0.64;
			ws.PageSetup.FooterMargin = 0.76;
			ws.PageSetup.HeaderMargin = 0.76;
			// These settings fit the sheet to one page wide with any number of pages tall. Zoom
			// must be false for the FitToPages values to take effect.
			ws.PageSetup.FitToPagesWide = 1;
			ws.PageSetup.FitToPagesTall = false;
			ws.PageSetup.Zoom = false;
			ws.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

			// A one-by-one two-dimensional array is used so that the Value2 assignment fills
			// exactly the one-cell range.
			String[,] header = { { "Name" } };

			Range cell = ws.get_Range("A" + rowIndex, "A" + rowIndex);
			cell.Merge(Type.Missing);
			cell.Style = "HeaderBordure";
			cell.Value2 = header;
			rowIndex++;

			// After the header row is written, headerRowIndex is 2. It marks the first club row,
			// so the black borders below cover only the club names. For example, with three clubs
			// the names go in rows 2 to 4 and the bordered range is A2:A4.
			int headerRowIndex = rowIndex;

			List<Club> listClub = DataAccessService.Instance.Clubs.ToList();
			// The copied list is sorted in place with Comparer.CompareClubByName, so row order
			// follows that comparison.
			listClub.Sort(Comparer.CompareClubByName);
			foreach (Club club in listClub)
			{
				ws.Cells[rowIndex, 1] = club.Name;
				rowIndex++;
			}

			// When there are no clubs, rowIndex is still 2, so the corners become A2 and A1, and
			// Excel treats that as A1:A2.
			cell = ws.get_Range("A" + headerRowIndex, "A" + (rowIndex - 1));
			cell.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
			cell.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
			cell.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
			cell.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
			cell.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
			cell.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

			// AutoFit runs after every value is written, so the column widths match the final
			// content.
			ws.Cells.Columns.AutoFit();
			try
			{
				// Any save error is thrown on once the finally block has closed Excel.
				wb.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				// The workbook is closed first and then Excel quits. After that, both COM
				// references are passed to ReleaseComObject.
				wb.Close(Type.Missing, Type.Missing, Type.Missing);
				wapp.Quit();

				ReleaseComObject(wb);
				ReleaseComObject(wapp);

				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Génère le fichier excel de la liste des licences par club
		/// </summary>
		public static void GenerateLicensedByClubList()
		{
			// This method runs the same setup as GenerateClubList. Here the try block starts right
			// after the workbook is created.
			Mouse.OverrideCursor = Cursors.Wait;

			String dataFolder = XMIDataAccessService.Instance.DataFolder;
			String fichierSortie = "Licensed by Club " + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";

			DirectoryInfo info = new DirectoryInfo(dataFolder);
			if (!info.Exists)
			{
				info.Create();
			}

			FileInfo file = new FileInfo(dataFolder + "\\" + fichierSortie);

			Microsoft.Office.Interop.Excel.Application wapp = new Microsoft.Office.Interop.Excel.Application();
			wapp.DisplayAlerts = false;
			Workbook wb = wapp.Workbooks.Add(Type.Missing);
			try
			{
				Worksheet ws = (Worksheet)wb.Worksheets[1];
				Sheets wss = null;
				Int32 rowIndex = 1;
				Int32 colIndex = 1;

				addSuperHeader(wb);
				addHeaderBordure(wb);

				wss = wb.Sheets;
				// The LicensedbyClub sheet is added after the first sheet, just as in
				// GenerateClubList.
				ws = (Worksheet)wb.Worksheets.Add(Type.Missing, wss[1], Type.Missing, XlSheetType.xlWorksheet);
				ws.Name = "LicensedbyClub";

				ws.PageSetup.CenterHeader = "&18Licensed by Club " + DataAccessService.Instance.CurrentEvent.Name;
				ws.PageSetup.RightFooter = "&P / &N";
				ws.PageSetup.BottomMargin = 60;
				ws.PageSetup.TopMargin = 35;
				ws.PageSetup.LeftMargin = 0.64;
				ws.PageSetup.RightMargin = 0.64;
				ws.PageSetup.FooterMargin = 0.76;
				ws.PageSetup.HeaderMargin = 0.76;
				ws.PageSetup.FitToPagesWide = 1;
				ws.PageSetup.FitToPagesTall = false;
				ws.PageSetup.Zoom = false;
				ws.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

				String[,] header = { { "Numéro", "Nom", "Prénom", "Date naiss.", "Genre" } };

				// On récupère la liste des licenciésqu'on converti en liste (tableau)
				// Puis on les tri par clubs
				List<Licensed> listLicensed = DataAccessService.Instance.Licenseds.OrderBy(l => l.Club.Id).ToList();
				// Non-official licensees are grouped in this dictionary with their Club as the
				// key. Club blocks are written in the order the dictionary enumerates, and keys
				// are first added following the Club.Id ordering above.
				Dictionary<Club, List<Licensed>> dico = new Dictionary<Club, List<Licensed>>();

				foreach (Licensed licensed in listLicensed)
				{
					// On ne prend pas en compte les officiels
					if (!licensed.IsOfficial)
					{
						// Si la clé (le club) n'est pas encore dans le dictionnaire
						// On l'ajoute et on crée la liste (tableau) des licenciés qui lui serons associés
						if (!dico.ContainsKey(licensed.Club))
						{
							List<Licensed> listLicensedByClub = new List<Licensed>();
							listLicensedByClub.Add(licensed);
							dico.Add(licensed.Club, listLicensedByClub);
						}
						else // Sinon on ajoute juste le joueur à la liste
						{
							dico[licensed.Club].Add(licensed);
						}
					}
				}

				// This value holds the first row of the current club block, from the club name row
				// down to the last licensee. It is reset at the top of each loop pass.
				int indexDebutEcritureClub = 1;

				// Pour chaque clubs
				foreach (KeyValuePair<Club, List<Licensed>> pair in dico)
				{
					// On ajoute le nom du club
					indexDebutEcritureClub = rowIndex;
					// The club name goes in a merged cell spanning columns A to E, the same width
					// as the five-column header.
					Range cell = ws.get_Range("A" + rowIndex, "E" + rowIndex);
					cell.Merge(Type.Missing);
					cell.Style = "HeaderBordure";
					cell.Value2 = pair.Key.Name;
					rowIndex = rowIndex + 1;

					String rangeDebut = "A" + rowIndex;
					String rangeFin = "E" + rowIndex;

					// On ajoute ensuite le header du tableau
					// On l'entoure de bleu
					Range cellHeader = ws.get_Range(rangeDebut, rangeFin);
					// The header row is styled and given blue borders before its values are
					// written. The black outer border added afterwards sets the colour of the
					// block's outer edges.
					cellHeader.Style = "HeaderBordure";

					cellHeader.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
					cellHeader.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
					cellHeader.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
					cellHeader.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
					cellHeader.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
					cellHeader.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

					// The one-by-five array fills columns A to E of the header row in order.
					cellHeader.Value2 = header;
					rowIndex++;

					// Trace for a club with two licensees whose block starts at row 1: the name
					// goes in row 1, the header in row 2 and the licensees in rows 3 and 4. The
					// black border spans A1:E4, rowIndex ends at 6 and row 5 is left blank.
					foreach (Licensed licensed in pair.Value)
					{
						// colIndex is reset at the start of each licensee so every row starts in
						// column A.
						colIndex = 1;
						ws.Cells[rowIndex, colIndex] = licensed.OrderNumber;
						colIndex++;
						ws.Cells[rowIndex, colIndex] = licensed.LastName;
						colIndex++;
						ws.Cells[rowIndex, colIndex] = licensed.FirstName;
						colIndex++;
						// The birth date is written as a day/month/year string. For example, 5
						// March 2010 becomes "05/03/2010".
						ws.Cells[rowIndex, colIndex] = licensed.BirthDate.ToString("dd/MM/yyyy");
						colIndex++;
						// Every gender value other than Femme is written as "Messieurs".
						String gender = "Messieurs";
						if (licensed.Gender == Gender.Femme)
						{
							gender = "Dames";
						}
						ws.Cells[rowIndex, colIndex] = gender;
						colIndex++;
						rowIndex++;
					}

					// Tout un tableau est entouré de noir
					cell = ws.get_Range("A" + indexDebutEcritureClub, "E" + (rowIndex - 1));
					cell.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
					cell.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
					cell.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
					cell.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
					cell.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
					cell.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);

					// On saute une ligne pour le prochain tableau
					rowIndex = rowIndex + 1;
				}

				// Autofit runs once, after all club blocks are written, so each column fits the
				// widest value across all blocks.
				ws.Cells.Columns.AutoFit();
				// Any error, in the save or while filling the sheet, is thrown on once the finally
				// block has closed Excel and restored the cursor.
				wb.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				wb.Close(Type.Missing, Type.Missing, Type.Missing);
				wapp.Quit();

				ReleaseComObject(wb);
				ReleaseComObject(wapp);

				Mouse.OverrideCursor = null;
			}
		}

		/// <summary>
		/// Génère le fichier excel des résutats des licenciés
		/// </summary>
		public static void GenerateResultLicensed()
		{
			// This method uses the same cursor, folder and Excel lifecycle as the other two
			// reports.
			Mouse.OverrideCursor = Cursors.Wait;

			String dataFolder = XMIDataAccessService.Instance.DataFolder;
			String fichierSortie = "Resultat par licencie - " + DataAccessService.Instance.CurrentEvent.Name + ".xlsx";

			DirectoryInfo info = new DirectoryInfo(dataFolder);
			if (!info.Exists)
			{
				info.Create();
			}

			FileInfo file = new FileInfo(dataFolder + "\\" + fichierSortie);

			// The points are computed before Excel is started. Each licensee is mapped to an
			// integer score, and that score sets the ranking order below.
			Dictionary<Licensed, int> dicoLicenseds = ResultService.ComputeLicensedResult();

			// Separate dictionaries hold women and men. A licensee whose gender is neither Femme
			// nor Homme appears in neither table.
			Dictionary<Licensed, int> dicoLicensedMale = new Dictionary<Licensed, int>();
			Dictionary<Licensed, int> dicoLicensedFemale = new Dictionary<Licensed, int>();

			Microsoft.Office.Interop.Excel.Application wapp = new Microsoft.Office.Interop.Excel.Application();
			wapp.DisplayAlerts = false;
			Workbook wb = wapp.Workbooks.Add(Type.Missing);
			try
			{
				// Unlike the other reports, this one writes into the workbook's first existing
				// sheet and does not rename it. The page setup is applied before addSuperHeader
				// and addHeaderBordure run.
				Worksheet ws = (Worksheet)wb.Worksheets[1];
				Int32 rowIndex = 1;
				Int32 colIndex = 1;

				ws.PageSetup.CenterHeader = "&18Résultat par licencié";
				ws.PageSetup.FitToPagesWide = 1;
				ws.PageSetup.FitToPagesTall = false;
				ws.PageSetup.Zoom = false;
				ws.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

				String[,] header = { { "Position", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "Point" } };

				addSuperHeader(wb);
				addHeaderBordure(wb);

				// On ajoute les licenciés dans les bons dictionnaires
				foreach (KeyValuePair<Licensed, int> pair in dicoLicenseds)
				{
					if (pair.Key.Gender == Gender.Femme)
					{
						if (!dicoLicensedFemale.ContainsKey(pair.Key))
						{
							dicoLicensedFemale.Add(pair.Key, pair.Value);
						}
					}
					else if (pair.Key.Gender == Gender.Homme)
					{
						if (!dicoLicensedMale.ContainsKey(pair.Key))
						{
							dicoLicensedMale.Add(pair.Key, pair.Value);
						}
					}
				}

				// The women's table starts with a seven-column header in row 1, in columns A to G,
				// with blue borders.
				Range cellHeader = ws.get_Range("A" + rowIndex, "G" + rowIndex);
				cellHeader.Style = "HeaderBordure";
				cellHeader.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

				cellHeader.Value2 = header;
				rowIndex = rowIndex + 1;

				// On tri de façon décroissante les licenciés
				// pour ensuite les inscrires dans le fichier
				int position = 1;
				// Sorting by descending points gives the highest score position 1. Position is a
				// running row counter, not a shared rank. Scores of 12, 9 and 9 get positions 1, 2
				// and 3, and tied entries follow enumeration order.
				foreach (KeyValuePair<Licensed, int> pair in dicoLicensedFemale.OrderByDescending(pair => pair.Value))
				{
					ws.Cells[rowIndex, colIndex] = position;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.LastName;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.FirstName;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.BirthDate.ToString("dd/MM/yyyy");
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.Category.Name;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.Club.Name;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Value;
					colIndex = colIndex + 1;
					rowIndex++;
					// colIndex goes back to 1 after each row so that the next licensee starts in
					// column A.
					colIndex = 1;
					position = position + 1;
				}

				// If the last woman is written in row 10, rowIndex is 11 after the loop. These two
				// steps move it to 13, which leaves rows 11 and 12 blank before the men's header.
				// With no women at all, the men's header lands in row 4.
				rowIndex = rowIndex + 1;
				rowIndex = rowIndex + 1;

				cellHeader = ws.get_Range("A" + rowIndex, "G" + rowIndex);
				cellHeader.Style = "HeaderBordure";
				cellHeader.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);
				cellHeader.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Blue);

				cellHeader.Value2 = header;
				rowIndex = rowIndex + 1;

				// Positions restart at 1 so that the men are ranked separately from the women.
				position = 1;
				foreach (KeyValuePair<Licensed, int> pair in dicoLicensedMale.OrderByDescending(pair => pair.Value))
				{
					ws.Cells[rowIndex, colIndex] = position;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.LastName;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.FirstName;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.BirthDate.ToString("dd/MM/yyyy");
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.Category.Name;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Key.Club.Name;
					colIndex = colIndex + 1;
					ws.Cells[rowIndex, colIndex] = pair.Value;
					colIndex = colIndex + 1;
					rowIndex++;
					colIndex = 1;
					position = position + 1;
				}

				// Autofit runs after both tables are written, so each column fits the widest value
				// from either table.
				ws.Cells.Columns.AutoFit();
				// Any error, in the save or while filling the sheet, is thrown on once the finally
				// block has closed Excel and restored the cursor.
				wb.SaveAs(file.FullName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			}
			catch (Exception)
			{
				throw;
			}
			finally
			{
				wb.Close(Type.Missing, Type.Missing, Type.Missing);
				wapp.Quit();

				ReleaseComObject(wb);
				ReleaseComObject(wapp);

				Mouse.OverrideCursor = null;
			}
		}
	}
}
