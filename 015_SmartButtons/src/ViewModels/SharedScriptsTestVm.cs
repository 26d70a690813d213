/*
 * Loads the shared script list by reading a JSON file at a fixed absolute path and deserializing
 * it with Json.NET. If the file is missing, the constructor throws.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SmartButtons.Classes;
using SmartButtonsCommon;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace SmartButtons.ViewModels
{
    public class SharedScriptsTestVm
    {
        public List<ShareScriptModel> SharedScripts { get; set; }

        public SharedScriptsTestVm()
        {
           
           SharedScripts = JsonConvert.DeserializeObject<List<ShareScriptModel>>(File.ReadAllText(@"C:\Users\jane.doe\AppData\Roaming\Fenvato\SmartButtons\SharedScripts.json"));
        }
    }
}
