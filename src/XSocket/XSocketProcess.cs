/*
 * Declares XSocketProcess as a subclass of NIprocess with no members.
 */
using Core.Net;
using XPackage;

namespace XSocket
{
    public class XSocketProcess : NIprocess
    {
    }
}
