/*
 * Holds one chat message as a serializable value: sender name, date text, message body, whether
 * the local player sent it, and its submit and input kinds. ChatManager builds these from server
 * replies and keys them by server id, so a Chat carries no id of its own. Equals and GetHashCode
 * compare all six fields, so two messages with identical content count as equal even when their
 * ids differ.
 */
using System;
using UnityEngine;

namespace Jalvabex
{
    namespace Chats
    {
        /// <summary>
        /// Serializable lets Unity serialize the private SerializeField fields below, though the
        /// type is a plain class and not a component.
        /// </summary>
        [Serializable]
        public class Chat : IEquatable<Chat>
        {
            [SerializeField]
            private string name;
            [SerializeField]
            private string date;
            [SerializeField]
            private string message;
            [SerializeField]
            private bool isMine;
            [SerializeField]
            private SubmitType submitType;
            [SerializeField]
            private InputType inputType;

            /// <summary>
            /// Leaves all three strings null and both kinds Normal; GetHashCode hashes such null
            /// strings as zero.
            /// </summary>
            public Chat() : this(null, null, null, false, SubmitType.Normal, InputType.Normal) { }

            /// <summary>
            /// The date is stored exactly as passed in and is never parsed, so its format is
            /// whatever the caller supplies.
            /// </summary>
            public Chat(string name, string gmtDate, string message, bool isMine, SubmitType submitType, InputType inputType)
            {
                this.name = name;
                this.date = gmtDate;
                this.message = message;
                this.isMine = isMine;
                this.submitType = submitType;
                this.inputType = inputType;
            }

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public string Date
            {
                get { return date; }
                set { date = value; }
            }

            public string Message
            {
                get { return message; }
                set { message = value; }
            }

            public bool IsMine
            {
                get { return isMine; }
                set { isMine = value; }
            }

            public SubmitType SubmitType
            {
                get { return submitType; }
                set { submitType = value; }
            }

            public InputType InputType
            {
                get { return inputType; }
                set { inputType = value; }
            }

            /// <summary>
            /// Anything that is not a Chat, null included, is unequal; a real Chat goes on to the
            /// typed overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                Chat param = obj as Chat;
                if (param == null)
                {
                    return false;
                }

                return Equals(param);
            }

            public bool Equals(Chat other)
            {
                if (other == null)
                {
                    return false;
                }
                // Strings compare by value with ==, so two null names or messages count as equal;
                // Date reads the same field as date.
                return
                    name == other.name &&
                    Date == other.Date &&
                    message == other.message &&
                    isMine == other.isMine &&
                    submitType == other.submitType &&
                    inputType == other.inputType;
            }

            /// <summary>
            /// Each field Equals compares feeds the XOR, so any two Chats that Equals finds equal
            /// also get the same hash.
            /// </summary>
            public override int GetHashCode()
            {
                // A null name, date or message, as with the default constructor, hashes as zero; XOR
                // also lets swapped field values produce the same hash.
                return
                    (name == null ? 0 : name.GetHashCode()) ^
                    (date == null ? 0 : date.GetHashCode()) ^
                    (message == null ? 0 : message.GetHashCode()) ^
                    isMine.GetHashCode() ^
                    submitType.GetHashCode() ^
                    inputType.GetHashCode();
            }
        }
    }
}
