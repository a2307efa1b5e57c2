/*
 * Holds the home page payload: a list of test entries and daily info strings.
 */
using Velvetec.DBModels;
using System.Collections.Generic;

namespace Velvetec.Models
{
    public class HomePageResultsModel
    {
        public List<HomePageMasterModel> tests_list { get; set; }
        public List<string> daily_info { get; set; }
    }
}
