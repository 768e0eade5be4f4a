using System.Net;

namespace Fit.Windows.Client.Spooler
{
    /// <summary>
    /// UDPで送受信する1つのデータグラム（データ、長さ、相手先）
    /// </summary>
    public class PacketSupport
    {
        /// <summary>
        /// 送信先を指定してパケットを生成する
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="length">データ長</param>
        /// <param name="ep">送信先</param>
        public PacketSupport(byte[] data, int length, IPEndPoint ep)
        {
            Data = data;
            Length = length;
            IPEndPoint = ep;
        }

        /// <summary>
        /// 受信用のパケットを生成する
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="length">データ長</param>
        public PacketSupport(byte[] data, int length)
            : this(data, length, null)
        {
        }

        /// <summary>
        /// データ
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        /// データ長
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// 送信先または受信元
        /// </summary>
        public IPEndPoint IPEndPoint { get; set; }
    }
}
