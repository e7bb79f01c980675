/*
 * Turns an absolute path under the current working directory into a relative path with forward
 * slashes, by comparing both paths segment by segment after dropping drive letters; paths outside
 * that directory raise ArgumentException.
 */
using System;
using System.Linq;
using System.IO;

namespace Crucible
{
    public static class PathHelper
    {
        public static string AbsoluteToRelative(string path)
            {
                string root = Path.GetPathRoot(path);
                if (String.IsNullOrEmpty(root))
                    throw new ArgumentException("Path is not an absolute path.");
                string curDir = Directory.GetCurrentDirectory();
                // Roots are compared as plain strings, so they must match exactly, including case.
                if (root != Path.GetPathRoot(curDir))
                    throw new ArgumentException("Path does not lie within the current working directory.");
                
                path = path.Replace('\\', '/');
                curDir = curDir.Replace('\\', '/');
                // Drops a drive letter prefix such as "C:" so both paths start at "/".
                if (path.Length > 2 && path[1] == ':')
                    path = path.Substring(2);
                if (curDir.Length > 2 && curDir[1] == ':')
                    curDir = curDir.Substring(2);
                
                var pathArray = path.Split('/').Skip(1);
                // The root itself has no segments.
                var curDirArray = curDir.TrimEnd('/').Split('/').Skip(1);
                
                // Counts leading segments that match: for example, directory /work and path
                // /work/a/b.txt share one segment, so the result is a/b.txt.
                var count = curDirArray.Zip(pathArray, (curPart, pathPart) => curPart == pathPart).TakeWhile(same => same).Count();
                if (count < curDirArray.Count())
                    throw new ArgumentException("Path does not lie within the current working directory.");
                var relParts = pathArray.Skip(count);
                return relParts.Skip(1).Aggregate(relParts.First(), (relPath, part) => relPath + "/" + part);
            }
    }
}
