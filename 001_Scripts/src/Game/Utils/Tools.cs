/*
 * Static helpers: a file's MD5 as lowercase hex, the signed angle between two 2D vectors, and
 * conversion of integer vectors to and from the protocol's vector message.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using PBMessage;
using UnityEngine;

namespace JALVAVEL
{
    public static class Tools
    {
        //文件的 MD5 (小写十六进制)
        public static string GetMD5HashFromFile(string fileName)
        {
            // FileMode.Open throws if the file does not exist; the whole file is hashed as a
            // stream.
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(file);
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                    sb.Append(hash[i].ToString("x2"));
                return sb.ToString();
            }
        }

        //from 到 to 的有符号角度 (度), 逆时针为正
        public static float Vector2Angle(Vector2 from, Vector2 to)
        {
            // atan2(cross, dot) gives a signed result in (-180, 180]. Example: from (1,0) to
            // (0,1), cross is 1 and dot is 0, so the result is 90, and swapping the arguments
            // gives -90.
            double angle = Math.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y);
            return (float)(angle * 180 / Math.PI);
        }

        public static PB_IntVector3 Vector3IntToPB(Vector3Int v)
        {
            PB_IntVector3 pb = new PB_IntVector3();
            pb.x = v.x;
            pb.y = v.y;
            pb.z = v.z;
            return pb;
        }

        public static Vector3Int PBVector3IntToVector3Int(PB_IntVector3 pb)
        {
            // A missing message maps to the zero vector instead of throwing.
            if (pb == null)
                return new Vector3Int(0, 0, 0);
            return new Vector3Int(pb.x, pb.y, pb.z);
        }
    }
}
