/*
 * Protocol error descriptors for the configuration interface, each paired with a nested Exception
 * type. Create wraps the error instance in its matching exception, so callers can raise a
 * type-specific exception from an error object. ConfigIfCfgError adds the failing command and a
 * message to the base error, and ConfigIfHandleError adds a numeric handle. Each ToString layer
 * appends its own part to the text of the layer below.
 */
using System;
using ucCtrl.ConfigIf.Internal.Data;
using ucCtrl.ucCtrl.Data;
using ucCtrl.ucCtrl.Protocol;


namespace ucCtrl.ConfigIf.Data
{
    public class ImpossibleToReadError : SysError
    {
        public class Exception : SysError.Exception
        {
            internal Exception( ImpossibleToReadError error ) : base( error ) { }
        };

        /// <summary>
        /// Create returns the exception rather than throwing it, and the caller decides whether to
        /// throw.
        /// </summary>
        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        public override string StdMessage => "Impossible To Read";

        public ImpossibleToReadError( UInt32 ID, string message ) : base( ID, message )
        {
        }
    }


    /// <summary>
    /// Common Base Class for Custom Trace Errors
    /// </summary>
    public abstract class ConfigIfCfgError : Error
    {
        public class Exception : Error.Exception
        {
            internal Exception( ConfigIfCfgError error ) : base( error ) { }
        };

        public UInt32 Cmd { get; }
        public string Message { get; }

        internal ConfigIfCfgError( UInt32 id, UInt32 cmd, string message ) : base( id )
        {
            Cmd = cmd;
            Message = message;
        }

        public override string ToString()
        {
            // Cmd is printed in hex with at least two digits, e.g. Cmd 5 with the message "Invalid
            // Handle" appends "(0x05):Invalid Handle".
            return base.ToString() + string.Format( "(0x{0:X2}):", Cmd ) + Message;
        }
    }


    public class ConfigIfCfgNoneError : ConfigIfCfgError
    {
        /// <summary>
        /// The new modifier hides the inherited nested Exception, so this class's name resolves to
        /// its own subtype, which still derives from the base one and can be caught as it.
        /// </summary>
        public new class Exception : ConfigIfCfgError.Exception
        {
            internal Exception( ConfigIfCfgNoneError error ) : base( error ) { }
        };

        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        internal ConfigIfCfgNoneError( UInt32 id, UInt32 cmd ) : base( id, cmd, "None Error this is an error in the Error handling.." ) { }
    }


    public class ConfigIfCfgUninitError : ConfigIfCfgError
    {
        public new class Exception : ConfigIfCfgError.Exception
        {
            internal Exception( ConfigIfCfgUninitError error ) : base( error ) { }
        };

        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        internal ConfigIfCfgUninitError( UInt32 id, UInt32 cmd ) : base( id, cmd, "ConfigIf Unitialized" ) { }
    }


    public class ConfigIfUnexceptedError : ConfigIfCfgError
    {
        public new class Exception : ConfigIfCfgError.Exception
        {
            internal Exception( ConfigIfUnexceptedError error ) : base( error ) { }
        };

        public UInt32 Line { get; }
        public IHandle Handle { get; }

        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        public ConfigIfUnexceptedError( UInt32 id, UInt32 cmd, UInt32 line, IHandle handle) : base( id, cmd, "Unexcepted Error " )
        {
            Line = line;
            Handle = handle;
        }

        public override string ToString()
        {
            // Without a handle only the line is appended, and otherwise the handle's Title appears
            // in brackets before it.
            if ( Handle == null ) {
                return base.ToString() + string.Format( " At Line {0}", Line );
            }
            else {
                return base.ToString() + string.Format( "[{0}] At Line {1}", Handle.Title, Line );
            }
        }
    }


    /// <summary>
    /// Common Base Class for Custom Trace Errors
    /// </summary>
    public abstract class ConfigIfHandleError : ConfigIfCfgError
    {
        public new class Exception : ConfigIfCfgError.Exception
        {
            internal Exception( ConfigIfHandleError error ) : base( error ) { }
        };

        public UInt32 Handle { get; }

        internal ConfigIfHandleError( UInt32 id, UInt32 cmd, string message, UInt32 handle ) : base( id, cmd, message )
        {
            Handle = handle;
        }

        public override string ToString()
        {
            // The handle is shown as eight hex digits, e.g. 26 becomes " Handle 0x0000001A".
            return base.ToString() + string.Format( " Handle 0x{0:X8}", Handle );
        }
    }


    public class ConfigIfInvalidHandleError : ConfigIfHandleError
    {
        public new class Exception : ConfigIfHandleError.Exception
        {
            internal Exception( ConfigIfInvalidHandleError error ) : base( error ) { }
        };

        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        public ConfigIfInvalidHandleError( UInt32 id, UInt32 cmd, UInt32 handle ) : base( id, cmd, "Invalid Handle", handle ) { }
    }


    public class ConfigIfInvalidDataSizeError : ConfigIfHandleError
    {
        public new class Exception : ConfigIfHandleError.Exception
        {
            internal Exception( ConfigIfInvalidDataSizeError error ) : base( error ) { }
        };

        public override ProtocolException Create()
        {
            return new Exception( this );
        }

        public ConfigIfInvalidDataSizeError( UInt32 id, UInt32 cmd, UInt32 handle ) : base( id, cmd, "Invalid data size", handle ) { }
    }
}
