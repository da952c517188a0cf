/*
 * Successful reply to a request, holding the answering command and a reader over its payload.
 * Static helpers turn a generic IResponse into this answer, or throw the exception that an Error
 * response creates.
 */
using System.IO;
using ucCtrl.ucCtrl.Protocol;

namespace ucCtrl.ucCtrl.Data
{
    public class SysAnswer : IResponse
    {
        public BinaryReader Reader { get; }

        public IucCtrlCmd Cmd { get; }
        
        
        public bool IsAnswer(IucCtrlCmd req_cmd) => Cmd.IsAnswer(req_cmd);
        public bool IsAnswer(ucCtrlRequest req) => Cmd.IsAnswer(req.Cmd);

        internal SysAnswer(IucCtrlCmd cmd, BinaryReader reader)
        {
            Reader = reader;
            Cmd = cmd;
        }

        public static implicit operator BinaryReader(SysAnswer @this) => @this.Reader;
        public static SysAnswer Get(IResponse response)
        {
            // An Error response surfaces here as a thrown exception, not as a null result.
            if (response is Error)
                throw (response as Error).Create();
            return response as SysAnswer;
        }
        public static BinaryReader GetReader(IResponse response) => Get(response).Reader;
        public static bool IsAnswer(IResponse response) => response is SysAnswer;

    }
}
