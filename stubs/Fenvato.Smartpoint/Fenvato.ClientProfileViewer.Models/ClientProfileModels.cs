// Stand-in for the host's client profile viewer models: the companies (BARs) and persons (PARs) of the search
// tree, the previewed lines, the optional-lines grid rows and the extra buttons.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fenvato.ClientProfileViewer.Models
{
    public class Company
    {
        /// <summary>A business file; each person name becomes a person under it (an empty name is a placeholder).</summary>
        public Company(string name, List<string> personNames, string aditionalInfo)
        {
            Name = name;
            AditionalInfo = aditionalInfo;
            foreach (string personName in personNames ?? new List<string>())
            {
                PersonCollection.Add(new Person(personName, name, aditionalInfo));
            }
        }

        public string Name { get; set; }

        /// <summary>The PCC the business file belongs to.</summary>
        public string AditionalInfo { get; set; }

        public ObservableCollection<Person> PersonCollection { get; } = new ObservableCollection<Person>();

        public override string ToString() => Name;
    }

    public class Person
    {
        public Person(string name, string company, string aditionalInfo)
        {
            Name = name;
            Company = company;
            AditionalInfo = aditionalInfo;
        }

        public string Name { get; set; }

        public string Company { get; set; }

        public string AditionalInfo { get; set; }

        public override string ToString() => Name;
    }

    public enum TypeLine
    {
        CompanySearch,
        PersonSearch
    }

    /// <summary>A previewed client file line.</summary>
    public class LineClientFile
    {
        public string Line { get; set; }

        public bool IsOptional { get; set; }
    }

    /// <summary>A row of the optional-lines grid: the agent ticks Move to take the line into the booking.</summary>
    public class GridClientFileLine
    {
        public string FileName { get; set; }

        public string Content { get; set; }

        public int LineNumber { get; set; }

        public bool Move { get; set; } = true;
    }

    /// <summary>An extra button of the search control: its caption, action and the action's parameter.</summary>
    public class ClientProfileButton
    {
        public string ButtonName { get; set; }

        public Func<object, bool> ButtonActionFunc { get; set; }

        public object ButtonCommandParameter { get; set; }
    }
}
