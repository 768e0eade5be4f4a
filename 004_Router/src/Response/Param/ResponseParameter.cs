/*
 * Defines a JSON reply body for the ResponseCreator overload that takes an explicit status code;
 * the DataContract serializer writes only the members marked DataMember, using their property
 * names as keys.
 */
using System.Runtime.Serialization;

namespace Router.Response.Param
{
    [DataContractAttribute]
    internal class ResponseParameter
    {
        /// <summary>
        /// イメージファイルパス
        /// </summary>
        [DataMemberAttribute]
        public string image { get; set; }

        /// <summary>
        /// 最大頁数
        /// </summary>
        [DataMemberAttribute]
        public int maxpage { get; set; }

        /// <summary>
        /// ステータス
        /// </summary>
        [DataMemberAttribute]
        public string status { get; set; }

        /// <summary>
        /// プリンター情報
        /// </summary>
        [DataMemberAttribute]
        public object printer { get; set; }
    }
}
