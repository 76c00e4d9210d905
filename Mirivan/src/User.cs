/*
 * Extends IStreamCommunication.IUser; ResetHaveStream assigns the given Boolean straight to the
 * inherited HaveStream property, so false clears it.
 */
using System;

namespace Mirivan
{
    public class User:IStreamCommunication.IUser
    {
        /// <summary>
        /// 重设流
        /// </summary>
        /// <param name="has"></param>
        public void ResetHaveStream(Boolean has)
        {
            this.HaveStream = has;
        }
    }
}
