/*
 * Carries out one configured file step (reading, testing, writing or appending a file) and moves
 * data between that file and the script's variables. The path may contain [name] placeholders,
 * which are filled from the variables first. Text read in can be turned into a ';'-separated
 * collection, and collections written out become one item per line. Errors are shown to the user
 * and cancel the rest of the script, and some cases ask the user whether to go on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using SmartButtons.Models;
using SmartButtons.ViewModels;
using Fenvato.Smartpoint.Helpers.UI;

namespace SmartButtons.ProcessingLogic
{
	public class FileOperation
	{
        private readonly ConfigContainer _configContainer;
        private readonly ButtonConfig _buttonConfig;

        public FileOperation(ConfigContainer configContainer, ButtonConfig buttonConfig)
		{
            _configContainer = configContainer;
            _buttonConfig = buttonConfig;
        }

        /// <summary>
        /// Every message shown through here also cancels the script.
        /// </summary>
        private void ShowMessage(string message)
        {
             UIHelper.Instance.ShowMessageBox("Contoso Smart Buttons message", new List<string>() { message }, MessageBoxImage.Exclamation);
            _buttonConfig.CancelProcesing = true;
        }

        public void PerformFileOperation()
        {
            FileOperationData fileDataOperation = _configContainer.FileOperation;
            if(fileDataOperation == null)
			{
				ShowMessage("Invalid File operation configuration specified.");
				return;
			}
			if(!fileDataOperation.IsValid())
			{
                ShowMessage("Invalid File operation configuration specified.");
                return;
			}

            // A lazy match, so each bracket pair is replaced separately: with name="report",
            // "C:\out\[name].txt" becomes "C:\out\report.txt". A placeholder with no variable of
            // that name makes the dictionary indexer throw KeyNotFoundException out of this
            // method.
            string regexPattern = @"\[(.*?)\]";

            string parsedFilePath = Regex.Replace(fileDataOperation.FilePath, regexPattern,
                                        m => _buttonConfig.VariableVsdValue[m.Groups[1].Value],
                                            RegexOptions.IgnoreCase);

            if (fileDataOperation.Mode == FileOperationMode.Read)
            {
                if (!File.Exists(parsedFilePath))
                {
                    // Yes cancels the script; No goes on with the variable left unchanged.
                    if (MessageBoxResult.Yes == UIHelper.Instance.ShowMessageBox("The specified file does not exist." + Environment.NewLine + "Do you want to cancel this script?", MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        _buttonConfig.CancelProcesing = true;
						return;
                    }
                    return;
                }
                try
                {
                    string data = File.ReadAllText(parsedFilePath);
                    if (fileDataOperation.StringToCollection)
                    {
                        // Only Environment.NewLine sequences are converted, so on Windows "a\r\nb"
                        // becomes "a;b".
                        data = data.Replace(Environment.NewLine, ";");
                    }

                    _buttonConfig.VariableVsdValue[fileDataOperation.VarName] = data;
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                }
            }
            else if (fileDataOperation.Mode == FileOperationMode.Exists)
            {
                try
                {
                    bool doesFileExist = File.Exists(parsedFilePath);
                    // Stored as the text "True" or "False".
                    _buttonConfig.VariableVsdValue[fileDataOperation.VarName] = doesFileExist.ToString();
                }
                catch (Exception ex)
                {
                    ShowMessage(ex.Message);
                }
            }
            else if (fileDataOperation.Mode == FileOperationMode.Write)
            {
                // Resolves the source through the config's variable-insertion function. If that
                // function returns null, the literal source text is used instead.
                string variableContent = _buttonConfig?.InsertVariableFunct(fileDataOperation.Source, false, false) ?? fileDataOperation.Source;

                // Empty content is treated as an error rather than written out as an empty file.
                if (string.IsNullOrEmpty(variableContent))
                {
                    ShowMessage("Variable '" + fileDataOperation.Source + "' yields no value.");
                    return;
                }
                if (fileDataOperation.CollectionToString)
                {
                    variableContent = variableContent.Replace(";", Environment.NewLine);
                }
                // Writes without asking when the file is new or Overwrite is set. Otherwise the
                // user decides, and answering No cancels the script.
                if (!File.Exists(parsedFilePath) || fileDataOperation.Overwrite)
                {
                    try
                    {
                        File.WriteAllText(parsedFilePath, variableContent);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("An error has occurred while writing file." + Environment.NewLine + ex.Message);
                    }
                }
                else if (MessageBoxResult.Yes == UIHelper.Instance.ShowMessageBox("The specified file already exist." + Environment.NewLine + "Do you want to overwrite this file?", MessageBoxButton.YesNo, MessageBoxImage.Question))
                {
                    try
                    {
                        File.WriteAllText(parsedFilePath, variableContent);
                    }
                    catch (Exception ex)
                    {
                        ShowMessage("An error has occured while writing file." + Environment.NewLine + ex.Message);
                    }
                }
                else
                {
                    ShowMessage("Script has been cancelled");
                    return;
                }
            }
            else if (fileDataOperation.Mode == FileOperationMode.Append)
            {
                // Uses the same source resolution, emptiness check and collection conversion as
                // Write.
                string variableContent = _buttonConfig?.InsertVariableFunct(fileDataOperation.Source, false, false) ?? fileDataOperation.Source;

                if (string.IsNullOrEmpty(variableContent))
                {
                    ShowMessage("Variable '" + fileDataOperation.Source + "' yields no value.");
                    return;
                }
                if (fileDataOperation.CollectionToString)
                {
                    variableContent = variableContent.Replace(";", Environment.NewLine);
                }
                
                try
                {
                    if (File.Exists(parsedFilePath))
                    {
                        // The line break is added only for an existing file, so a newly created
                        // file does not start with a blank line.
                        variableContent = Environment.NewLine + variableContent;
                    }
                    File.AppendAllText(parsedFilePath, variableContent);
                }
                catch (Exception ex)
                {
                    ShowMessage("An error has occurred while writing file." + Environment.NewLine + ex.Message);
                }
            }
        }
    }
}
