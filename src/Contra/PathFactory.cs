/*
 * Joins a base path, a sub path and a file name with single '/' separators, treating null as
 * empty. Base "data/", sub "/maps/" and file "/a.txt" give "data/maps/a.txt". An empty sub gives
 * "data/a.txt", and an empty base with an empty sub gives "/a.txt".
 */
using UnityEngine;

namespace Contra
{
    public class PathFactory : LORBERIA.SystemBase
    {
        /// <summary>
        /// Stays empty unless the string constructor is used; no public member changes it
        /// afterward.
        /// </summary>
        private string m_basePath = string.Empty;

        public PathFactory( ) : base( )
        {
        }
        public PathFactory(string basePath)
            : base()
        {
            SetPathBase(basePath);
        }

        public string GetPath(string subPath, string fileName)
        {
            if (fileName == null)
            {
                fileName = string.Empty;
            }
            if (subPath == null)
            {
                subPath = string.Empty;
            }
            string basePath = m_basePath.TrimEnd('/');
            string path = subPath.Trim('/');
            string file = fileName.TrimStart('/');

            if (!path.Equals(string.Empty))
            {
                basePath += "/";
            }
            // A slash always follows the sub path. When the sub path is empty, this slash is the
            // only separator between the base and the file.
            path += "/";


            return (basePath + path + file);
        }
        private void SetPathBase(string bastPath)
        {
            if (bastPath == null)
            {
                m_basePath = string.Empty;
            }
            else
            {
                m_basePath = bastPath;
            }
        }



    }
}
