/*
 * Abstract base for a carrier device connection that moves through init, open, close and de-init.
 * The public async methods keep the IsInit, IsConnected and IsOpen flags and call the protected
 * underscore hooks that subclasses implement. OpenAsync also reads the protocol version over the
 * Cmd channel, so a subclass must have Cmd usable by the time _OpenAsync returns. Equality checks
 * the runtime type and then defers to Equals.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.IO;

using ucCtrl.ucCtrl.Protocol;
using SEE;

namespace ucCtrl.ucCtrl.Carriers
{
    /// <summary><para>Generic Carrier info.</para></summary>
    public abstract class  Carrier
    {   
        /// <summary>
        /// Override to get the carrier serial number.
        /// </summary>
        public abstract string Serial { get; }

        /// <summary>
        /// Override to return carrier description in iManager/iProduct pairs.
        /// </summary>
        public abstract IEnumerable<Tuple<string, string>> Description { get; }

        /// <summary>
        /// Override to update the carrier description.
        /// </summary>
        public abstract Task UpdateDescriptionsAsync();

        /// <summary>
        /// Override to return carrier product string.
        /// </summary>
        public abstract string Product { get; }

        public abstract bool IsSameCarrier(Carrier carrier, string updatedSerial = null);
        public abstract bool IsSameCarrier(ICarrierHandle handle);

        /// <summary>
        /// Constructor.
        /// </summary>
        protected Carrier() {}

        /// <summary>
        /// True if carrier is opened.
        /// </summary>
        public bool IsOpen { get; protected set; }
        public bool IsConnected { get; protected set; }     // physically connected
        public bool IsInit { get; protected set; }      // init done
        public VersionExt Version { get; protected set; }

        //
        // comparison operators
        //
        public static bool operator ==( Carrier lhs, Carrier rhs )
        {
            // If both sides are null the result is true. If only one side is null the result is
            // false.
            if (lhs is null || rhs is null)
                return lhs is null && rhs is null;

            // Equals falls back to base reference equality, so two distinct instances of the same
            // type compare unequal unless a subclass overrides Equals.
            return lhs.GetType() == rhs.GetType() && lhs.Equals( rhs );
        }

        public static bool operator !=( Carrier lhs, Carrier rhs ) { return !(lhs == rhs); }

        /// <summary>
        /// Check if two Carriers are the same.
        /// </summary>
        /// <param name="obj">Reference Carrier</param>
        /// <returns>True if the same.</returns>
        public override bool Equals( object obj ) { return base.Equals( obj ); }

        public override int GetHashCode() { return base.GetHashCode(); }

        public async Task InitAsync()
        {
            // A repeat call on an initialized carrier throws if it is open and does nothing if it
            // is not.
            if (!IsInit)
            {
                try
                {
                    await _InitAsync();
                    IsInit = true;
                    IsConnected = true;
                }
                catch (TaskCanceledException e)
                {
                    // Only cancellation is wrapped. Because the flags are set after the await, a
                    // failed init leaves IsInit and IsConnected false.
                    throw new CarrierSetupException( "Failed to init Device", e );
                }
            }
            else if (IsOpen)
            {
                throw new CarrierSetupException( "Trying to init opened device" );
            }
        }

        public async Task DeInitAsync( bool disconnected )
        {
            IsConnected = false;
            // While the device is still attached, it is closed normally through _CloseAsync. When
            // it is disconnected, _CloseAsync is skipped and only IsOpen is cleared.
            if (!disconnected)
            {
                if (IsOpen)
                {
                    await CloseAsync();
                }
            }
            else
            {
                IsOpen = false;
            }
            await _DeInitAsync( disconnected );
            IsInit = false;
        }

        public async Task OpenAsync()
        {
            if (!IsOpen)
            {
                await _OpenAsync();

                // IsOpen is set only after both the open and the version read succeed. If either
                // throws, IsOpen stays false and a later OpenAsync runs _OpenAsync again.
                Version = await GetVersion();
                IsOpen = true;
            }
        }

        public async Task CloseAsync()
        {
            if (IsOpen)
            {
                await _CloseAsync();
                IsOpen = false;
            }
        }

        public ICarrierBulkChannel  Cmd { get; protected set; }
        public ICarrierBulkChannel  Data { get; protected set; }
        public ICarrierControlChannel   Control { get; protected set; }

        protected abstract Task _InitAsync();
        protected abstract Task _DeInitAsync( bool disconnected );
        protected abstract Task _OpenAsync();
        protected abstract Task _CloseAsync();

        protected async Task<VersionExt> GetVersion()
        {
            // Starting at 5 gives up to six attempts with a 250 ms delay between them, so there
            // are five delays (1.25 s) before the ProtocolTimeoutException.
            int retry = 5;
            while ( true)
            {
                try
                {

                    // A null stream is sent as the version request.
                    await Cmd.SendAsync((MemoryStream)null);
                
                    var t = Cmd.Timeout;
                    // The timeout is shortened to 20 only around starting the receive and is
                    // restored before the result is awaited.
                    Cmd.Timeout = 20;
                    var task = Cmd.ReceiveAsync();
                    Cmd.Timeout = t;

                    // Only TimeoutException is retried. Any other exception from the channel
                    // propagates immediately.
                    return new VersionExt((await task));
                }
                catch( TimeoutException )
                {
                    if (retry <= 0) break;
                    retry--;
                    await Task.Delay( 250 );
                }
            }

            throw new ProtocolTimeoutException("Failed to get Protocol Version" );
        }


        abstract public string Title { get; }
    }
}
