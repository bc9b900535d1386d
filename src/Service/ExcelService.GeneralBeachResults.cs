/*
 * Builds an Excel workbook through Office interop that lists the heat results of every coastal
 * (Cotier) event, then saves it in the data folder. GenerateGeneralBeachResults shows a wait
 * cursor and starts Excel. It calls addSuperHeader and addHeaderBordure on the new workbook before
 * any range is given the "HeaderBordure" style, then inserts a "Resultat" sheet. For each coastal
 * event it writes a title row, then the heats of its series rounds, then those of its final
 * rounds. Each heat gets a label row, a column header row and one row per team engagement. A
 * single running row counter, startRowIndex, places every block below the previous one, and the
 * finally block always shuts Excel down and restores the cursor.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

using GalneRio.Model;
using GalneRio.Helpers;

using ClosedXML.Excel;

using Microsoft.Office.Interop.Excel;

namespace GalneRio.Service
{
    public static partial class ExcelService
    {
        
        public static void GenerateGeneralBeachResults()
        {
            // The wait cursor is cleared only in the finally block at the end, so it stays on for
            // the whole export.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            
            // The output goes to the data folder, which is created first if it does not exist yet.
            string fileDestinationFolder = XMIDataAccessService.Instance.DataFolder;
            string fileName = "Résultat Compétition cotier.xlsx";
            DirectoryInfo destinationFolder = new DirectoryInfo(fileDestinationFolder);
            if (!destinationFolder.Exists)
            {
                destinationFolder.Create();
            }
            // Any existing file of this name is overwritten; with Excel's alerts off nothing asks
            // first.
            FileInfo fileDestination = new FileInfo(fileDestinationFolder + @"\" + fileName);

            // Excel is started as a separate application through COM; the finally block closes the
            // workbook, quits this instance and releases both objects.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            excelApp.DisplayAlerts = false;
            // The workbook is created before the try, so the finally block can always close it.
            Workbook workbook = excelApp.Workbooks.Add();
            try
            {
		        Worksheet sheet = workbook.Worksheets[1];
                Sheets sheets = null;

		        int startRowIndex = 1;
    
                addSuperHeader(workbook);
                addHeaderBordure(workbook);

		        sheets = workbook.Sheets;

                // Passing sheets[1] as the Before argument inserts the results sheet ahead of the
                // current first sheet, making it the first tab.
                sheet = workbook.Worksheets.Add(Type.Missing, sheets[1], Type.Missing, XlSheetType.xlWorksheet);
                sheet.Name = "Resultat";
                // In Excel header codes, &18 sets an 18-point font for the text that follows; in
                // the footer, &P / &N prints the page number over the total page count.
                sheet.PageSetup.CenterHeader = "&18Beach Detail Results " + DataAccessService.Instance.CurrentEvent.Name;
                sheet.PageSetup.RightFooter = "&P / &N";

                // PageSetup margins are given in points.
                sheet.PageSetup.BottomMargin = 60;
                sheet.PageSetup.TopMargin = 35;
                sheet.PageSetup.LeftMargin = 0.64;
                sheet.PageSetup.RightMargin = 0.64;
                sheet.PageSetup.FooterMargin = 0.76;
                sheet.PageSetup.HeaderMargin = 0.76;

                // Together with FitToPagesTall = false, this scales the printout to one page wide
                // and lets it run over as many pages as needed in height.
                sheet.PageSetup.FitToPagesWide = 1;
                sheet.PageSetup.FitToPagesTall = false;

                // Zoom must be false for the FitToPages settings above to take effect.
                sheet.PageSetup.Zoom = false;
                sheet.PageSetup.PaperSize = XlPaperSize.xlPaperA4;

		        List<Epreuve> epreuveList = DataAccessService.Instance.Epreuves.ToList();
	
		        List<Result> resultList = new List<Result>();

		        List<Round> roundList = new List<Round>();
		        List<Round> roundListFound = new List<Round>();
	
		        // A 1 by 8 two-dimensional array, so assigning it to Value2 of an A:H row range
		        // puts each label in its own cell.
		        string[,] headerColumn = new string[,] { { "Position", "Numéro", "Nom", "Prénom", "Date naiss.", "Categ", "Club", "Commentaire" } };
	
		        int cellIndex = 0;
		        bool firstRowPosition = true;
		        Licensed licensed = null;
		        int lastRowPosition = 0;
		        List<HeatResult> heatResults = new List<HeatResult>();


		        // Only events of type Cotier produce output; other events are skipped.
		        foreach (Epreuve epreuve in epreuveList)
		        {
			        if (epreuve.Type == SpecialityType.Cotier)
			        {
				        // On stock les séries souhaité 
				        roundListFound = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Series);

				        // On stock les finales
				        roundList = epreuve.Rounds.ToList().FindAll(r => r.RoundType == RoundType.Finales);

                        // The event title row spans columns A to H and gets a black border on
                        // every edge.
                        Range header = sheet.Range["A" + startRowIndex, "H" + startRowIndex];
                        header.Merge();
                        header.Value2 = epreuve.Label;
                        header.Style = "HeaderBordure";
                        header.Borders[XlBordersIndex.xlEdgeBottom].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        header.Borders[XlBordersIndex.xlEdgeLeft].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        header.Borders[XlBordersIndex.xlEdgeRight].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        header.Borders[XlBordersIndex.xlEdgeTop].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        header.Borders[XlBordersIndex.xlInsideHorizontal].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        header.Borders[XlBordersIndex.xlInsideVertical].Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Black);
                        startRowIndex = startRowIndex + 1;

				        // POUR CHAQUE SERIE
				        foreach (Round round in roundListFound)
				        {
					        if (epreuve.Type == SpecialityType.Cotier)
					        {
						        // Heats are written in ascending Number order.
						        foreach (var item in round.Heats.OrderBy(h => h.Number))
						        {
                                     Range heatHeader = sheet.Range["A" + startRowIndex, "H" + startRowIndex];
                                     heatHeader.Merge();
                                     heatHeader.Value2 = item.Label;
                                     heatHeader.Style = "HeaderBordure";

							        startRowIndex = startRowIndex + 1;

                                    // The column header row sits right under the heat label row.
                                    Range headerColumnCell = sheet.Range["A" + startRowIndex, "H" + startRowIndex];
                                    headerColumnCell.Style = "HeaderBordure";
                                    headerColumnCell.Value2 = headerColumn;

							        startRowIndex = startRowIndex + 1;
						
							        heatResults.Clear();
                                    heatResults = item.HeatResults.ToList();
						
                                    // Results are written in the order set by this comparison, so
                                    // the sheet order follows it rather than the stored order.
                                    heatResults.Sort(Comparer.CompareHeatResultByPosition);
						
							        foreach (HeatResult heatResult in heatResults)
							        {
								        // Layout per row: A position, B order number, C last name,
								        // D first name, E birth date, F category, G club, H
								        // comment; columns A, G and H are merged across the team's
								        // rows.
								        cellIndex = 1;

								        firstRowPosition = true;

								        // Each engagement of the team takes one row, so a team of
								        // 2 fills two consecutive rows.
								        foreach (Engagement engagement in heatResult.CurrentTeam.Engagements)
								        {
									        cellIndex = 2;

									        licensed = engagement.Licensed;

									        // A forfeited licensee gets no data in its row, but
									        // the row is still used because the index advances at
									        // the end of the loop.
									        if (!licensed.IsForfeit)
									        {
                                                sheet.Cells[startRowIndex, cellIndex] = licensed.OrderNumber;
										        cellIndex = cellIndex + 1;

                                                sheet.Cells[startRowIndex, cellIndex] = licensed.LastName;
										        cellIndex = cellIndex + 1;

                                                sheet.Cells[startRowIndex, cellIndex] = licensed.FirstName;
										        cellIndex = cellIndex + 1;

                                                // The birth date is written as dd/MM/yyyy text
                                                // rather than as an Excel date.
                                                sheet.Cells[startRowIndex, cellIndex] = licensed.BirthDate.ToString("dd/MM/yyyy");
										        cellIndex = cellIndex + 1;

                                                // A licensee without a category gets an empty cell
                                                // instead of a failed lookup.
                                                if (licensed.Category == null)
                                                {
                                                    sheet.Cells[startRowIndex, cellIndex] = "";
                                                }
                                                else
                                                {
                                                    sheet.Cells[startRowIndex, cellIndex] = licensed.Category.Name;
                                                }
										        cellIndex = cellIndex + 1;


										        // Only the team's first licensee who is not
										        // forfeited writes the merged position, club and
										        // comment cells; firstRowPosition is then false for
										        // the rest of the team.
										        if (firstRowPosition)
										        {
											        // The position, club and comment cells span one row
											        // per engagement from this one to the team's last,
											        // forfeits included, because the row index below
											        // advances even for a forfeited licensee. Example: a
											        // team of 3 starting at row 10 merges rows 10 to 12,
											        // or 11 to 12 if its first licensee is forfeited.
											        lastRowPosition = startRowIndex + heatResult.CurrentTeam.Engagements.Count - heatResult.CurrentTeam.Engagements.IndexOf(engagement) - 1;

                                                    Range positionCell = sheet.Range["A" + startRowIndex, "A" + lastRowPosition];
                                                    positionCell.Merge();
                                                    positionCell.Value2 = heatResult.Position.ToString();

                                                    Range clubeCell = sheet.Range["G" + startRowIndex, "G" + lastRowPosition];
                                                    clubeCell.Merge();
                                                    // The club shown for the whole team is the club of
                                                    // that first licensee who is not forfeited.
                                                    clubeCell.Value2 = licensed.Club.Name;

                                                    Range commentCell = sheet.Range["H" + startRowIndex, "H" + lastRowPosition];
                                                    commentCell.Merge();
                                                    commentCell.Value2 = heatResult.DisqDescription;

											        firstRowPosition = false;
										        }
									        }
									        // This runs for every engagement, forfeited or not, so
									        // the next team always starts right after this team's
									        // full set of rows.
									        startRowIndex = startRowIndex + 1 ;
								        }
							        }
						        }

					        }
					        // Because resultList is empty here, the product is 0 and this only
					        // leaves two blank rows after each series round. epreuve.Number must
					        // still have a value, or .Value throws.
					        startRowIndex = (startRowIndex + (resultList.Count() * epreuve.Number.Value)) + 2;

				        }
				        // Adds one more blank row between the last series round and the first
				        // final.
				        startRowIndex = startRowIndex + 1;

				        // POUR CHAQUE FINALE
				        foreach (Round round in roundList)
				        {
					        if (epreuve.Type == SpecialityType.Cotier)
					        {
						        foreach (var item in round.Heats.OrderBy(h => h.Number))
						        {
                                    Range heatHeader = sheet.Range["A" + startRowIndex, "H" + startRowIndex];
                                    heatHeader.Merge();
                                    heatHeader.Value2 = item.Label;
                                    heatHeader.Style = "HeaderBordure";

							        startRowIndex = startRowIndex + 1;

                                    Range headerColumnCell = sheet.Range["A" + startRowIndex, "H" + startRowIndex];
                                    headerColumnCell.Style = "HeaderBordure";
                                    headerColumnCell.Value2 = headerColumn;

							        startRowIndex = startRowIndex + 1;
						
							        heatResults.Clear();
                                    heatResults = item.HeatResults.ToList();
						
                                    heatResults.Sort(Comparer.CompareHeatResultByPosition);
						
							        foreach (HeatResult heatResult in heatResults)
							        {
								        cellIndex = 1;

								        firstRowPosition = true;

								        foreach (Engagement engagement in heatResult.CurrentTeam.Engagements)
								        {
									        cellIndex = 2;

									        licensed = engagement.Licensed;

									        if (!licensed.IsForfeit)
									        {
                                                sheet.Cells[startRowIndex, cellIndex] = licensed.OrderNumber;
										        cellIndex = cellIndex + 1;

                                                sheet.Cells[startRowIndex, cellIndex] = licensed.LastName;
										        cellIndex = cellIndex + 1;

                                                sheet.Cells[startRowIndex, cellIndex] = licensed.FirstName;
										        cellIndex = cellIndex + 1;

                                                sheet.Cells[startRowIndex, cellIndex] = licensed.BirthDate.ToString("dd/MM/yyyy");
										        cellIndex = cellIndex + 1;

                                                if (licensed.Category == null)
                                                {
                                                    sheet.Cells[startRowIndex, cellIndex] = "";
                                                }
                                                else
                                                {
                                                    sheet.Cells[startRowIndex, cellIndex] = licensed.Category.Name;
                                                }
										        cellIndex = cellIndex + 1;


										        if (firstRowPosition)
										        {
											        lastRowPosition = startRowIndex + heatResult.CurrentTeam.Engagements.Count - heatResult.CurrentTeam.Engagements.IndexOf(engagement) - 1;

                                                    Range positionCell = sheet.Range["A" + startRowIndex, "A" + lastRowPosition];
                                                    positionCell.Merge();
                                                    // Unlike the series block, the position is written
                                                    // as its own value here rather than as a string.
                                                    positionCell.Value2 = heatResult.Position;

                                                    Range clubeCell = sheet.Range["G" + startRowIndex, "G" + lastRowPosition];
                                                    clubeCell.Merge();
                                                    clubeCell.Value2 = licensed.Club.Name;

                                                    Range commentCell = sheet.Range["H" + startRowIndex, "H" + lastRowPosition];
                                                    commentCell.Merge();
                                                    commentCell.Value2 = heatResult.DisqDescription;

											        firstRowPosition = false;
										        }
									        }
									        startRowIndex = startRowIndex + 1;
								        }
							        }
						        }

					        }
					        // As after each series round, this leaves two blank rows after each
					        // final round.
					        startRowIndex = (startRowIndex + (resultList.Count() * epreuve.Number.Value)) + 2;

				        }
			        }
		        }

                // The range covers everything written, from A1 to the current row. Every cell in
                // it is left-aligned and vertically centred, and the column widths are fitted to
                // their contents.
                Range rangeAll = sheet.Range["A1", "H" + startRowIndex];
                rangeAll.Cells.HorizontalAlignment = XlHAlign.xlHAlignLeft;
                rangeAll.Cells.VerticalAlignment = XlVAlign.xlVAlignCenter;
                rangeAll.Cells.Columns.AutoFit();

		        startRowIndex = startRowIndex + 1;



		        // Sauvegarde des modifications
                // Any failure to fill the sheet or to save it, for example a locked or open file,
                // is thrown on to the caller once the finally block has closed Excel.
                workbook.SaveAs(fileDestination.FullName);

	        }
	        catch (System.Exception)
	        {
	            // The exception is rethrown unchanged, so the caller sees the original error after
	            // the finally block has run.
	            throw;
	        }
	        finally
	        {
                // The workbook is closed before Excel quits, and the COM references are released
                // only after both calls. This runs whether or not the save succeeded.
                workbook.Close();
                excelApp.Quit();

                ReleaseComObject(workbook);
                ReleaseComObject(excelApp);
		
		        // Restores the normal cursor even when the export failed.
		        System.Windows.Input.Mouse.OverrideCursor = null;
	        }

        }
    }

}
