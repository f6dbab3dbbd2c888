/*
 * Keeps the AcrController given to its constructor in a private field; the class has no other
 * members.
 */
using System.Net.Mail;
using System.Net.Sockets;
using TalviRen.ComWrappers;
using TalviRen.Datastruct;

namespace TalviRen.Hardware.Seldelio
{
    public class AcrSetup
    {
        private AcrController _acrController;

        public AcrSetup( AcrController acrController )
        {
            _acrController = acrController;
        }
    }
}
