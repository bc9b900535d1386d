/*
 * Declares an empty data-access class with only a parameterless constructor.
 */
using GalneRio.Common;
using GalneRio.DAO;
using GalneRio.Model;
using System.Data.OleDb;
using System.Windows;

namespace GalneRio.DAO
{
    class ModelDao
    {
        public ModelDao()
        {
        }
    }
}
