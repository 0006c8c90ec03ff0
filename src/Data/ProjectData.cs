/*
 * Queries and deletes project rows, limiting every query and delete here to the company id that
 * UserData.ServerComapanyId returns, so rows of other companies in the same table are left alone.
 * The two list queries also leave out the row named "[Bedrift]".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SysaVia.Model;
using static SysaVia.Data.DbContext;

namespace SysaVia.Data
{
    public class ProjectData
    {
        /// <summary>
        /// Matches on LocalProjectId and company together; returns null when the current company
        /// has no project with that id.
        /// </summary>
        public static Projects GetProject(int id)
        {
            var serverCId = UserData.ServerComapanyId();
            return connection.Table<Projects>().Where(p => p.LocalProjectId == id && p.ServerCompanyId == serverCId).FirstOrDefault();
        }

        public static List<Projects> GetProjects()
        {
            var serverCId = UserData.ServerComapanyId();
            return connection.Table<Projects>().Where(p => p.ServerCompanyId == serverCId && p.Name != "[Bedrift]").ToList();
        }

        public static List<Projects> GetSyncedProjects()
        {
            var serverCId = UserData.ServerComapanyId();
            return connection.Table<Projects>().Where(p => p.ServerCompanyId == serverCId && p.IsSynced == true && p.Name != "[Bedrift]").ToList();
        }

        
        /// <summary>
        /// Returns the largest LastModifiedAuto among the company's projects, or -1 when it has
        /// none; with values 3 and 8 the result is 8.
        /// </summary>
        public static int GetLastModifiedAutoProjects()
        {
            var serverCId = UserData.ServerComapanyId();
            var projects = connection.Table<Projects>().Where(t => t.ServerCompanyId == serverCId);
            if (projects.Count() == 0)
            {
                return -1;
            }
            return projects.Max(m => m.LastModifiedAuto);
        }

        /// <summary>
        /// Returns 1 whatever number of rows the delete removed.
        /// </summary>
        public static int DeleteAllProjects()
        {
            var serverCId = UserData.ServerComapanyId();
            connection.Execute("DELETE FROM Projects WHERE ServerCompanyId = ?", serverCId);
            return 1;
        }

        /// <summary>
        /// Gives the project's name, or null when the current company has no project with that id.
        /// </summary>
        public static string GetProjectName(int LocalProjectId)
        {
            var serverCId = UserData.ServerComapanyId();
            var project = connection.Table<Projects>().Where(p => p.LocalProjectId == LocalProjectId && p.ServerCompanyId == serverCId).FirstOrDefault();
            if (project != null)
            {
                return project.Name;
            } else
            {
                return null;
            }
        }
    }
}
