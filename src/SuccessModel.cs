/*
 * One recognition result, deserialized from "success" JSON by Newtonsoft, which maps keys by
 * DataMember name, e.g. "text" into CurrentWord and "status_code" into StatusCode. Properties
 * marked JsonIgnore are local state kept out of JSON. Update copies another result's values into
 * this one by reflection and counts the revision in backTimes. HaveSame treats two results as the
 * same sentence when speaker name and sentence id match.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
namespace AsrProvider
{
    [DataContract]
    public class SuccessModel
    {
        [DataMember(Name = "semantics")]
        public JObject Semantics { get; set; }
        /// <summary>
        /// 自动幕：不做任何处理的文本
        /// </summary>
        [DataMember(Name = "display_text")]
        public string Display_text { get; set; }
        [DataMember(Name = "auto_content")]
        public JObject Auto_content { get; set; }
        [DataMember(Name = "uId")]
        public string UId { get; set; }
        [DataMember(Name = "soundPath")]
        public string SoundPath { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "asrType")]
        public AsrType m_AsrType { get; set; }
        [DataMember(Name = "text")]
        public string CurrentWord { get; set; }
        [DataMember(Name = "status_code")]
        public Status StatusCode { get; set; }
        [DataMember(Name = "sentence_id")]
        public int SentenceId { get; set; }
        [DataMember(Name = "begin_time")]
        public long BeginTime { get; set; }
        [DataMember(Name = "end_time")]
        public long EndTime { get; set; }
        [DataMember(Name = "msgType")]
        public string MsgType { get; set; }
        [DataMember(Name = "requestId")]
        public string RequestId { get; set; }
        /// <summary> 
        /// 是否包含相关热词(在自定义词库里，说出来就剥离一系列语气词的环节) 
        /// </summary>
        [JsonIgnore]
        public bool isContainHotword { get; set; }
        /// <summary> 
        /// 是否被分割（某个说者在上一次语音识别中被分割过）
        /// </summary>
        [JsonIgnore]
        public bool isSplited { get; set; }
        [JsonIgnore]
        public object nbest { get; set; }
        [JsonIgnore]
        public int backTimes { get; set; }//修改次数，越大说明越稳定
        [JsonIgnore]
        public bool isHandle { get; set; }

        /// <summary>
        /// Keys absent from the JSON keep the defaults set by the constructor.
        /// </summary>
        public  static SuccessModel getModelByJson(string json)
        {
            return JsonConvert.DeserializeObject<SuccessModel>(json);
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// These defaults hold for any key missing from incoming JSON, e.g. StatusCode stays
        /// Process and backTimes stays 1.
        /// </summary>
        public SuccessModel()
        {
            SoundPath = "";
            Name = "";
            m_AsrType = AsrType.ALi;
            CurrentWord = "";
            StatusCode = Status.Process;
            SentenceId = 1;
            BeginTime = 1;
            EndTime = 1;
            MsgType = AsrProvider.MsgType.success;
            isContainHotword = false;
            isSplited = false;
            backTimes = 1;
            isHandle = false;
        }
        /// <summary>
        /// Every matching property is copied, backTimes included, and then the saved count plus one
        /// is restored; e.g. 3 becomes 4 whatever the other model held.
        /// </summary>
        public void Update(SuccessModel model)
        {
            int times = backTimes;
            copyModel(model, this);
            backTimes = times + 1;
        }
        /// <summary>
        /// Each source property is copied into a destination property with the same name and type,
        /// skipping names "Error" and "Item". The source type is taken at run time and the
        /// destination type from D.
        /// </summary>
        public D MapperToModel<D, S>(D d, S s)
        {
            try
            {
                Type sType = s.GetType();
                Type dType = typeof(D);
                PropertyInfo[] sPropertyInfos = sType.GetProperties();
                PropertyInfo[] dPropertyInfos = dType.GetProperties();
                foreach (PropertyInfo spi in sPropertyInfos)
                {
                    foreach (PropertyInfo dpi in dPropertyInfos)
                    {
                        if (dpi.Name == spi.Name && dpi.PropertyType == spi.PropertyType
                            && dpi.Name != "Error" && dpi.Name != "Item")
                        {
                            dpi.SetValue(d, spi.GetValue(s, null), null);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return d;
        }
        /// <summary> 
        /// 将一个object对象字段值复制到另一个object 对象同名属性中 
        /// </summary> 
        public void CopyValue(object origin, object target)
        {
            PropertyInfo[] pInfoTarget = target.GetType().GetProperties();
            FieldInfo[] pInfoOrigin = origin.GetType().GetFields();
            for (int i = 0; i < pInfoOrigin.Length; i++)
            {
                for (int j = 0; j < pInfoTarget.Length; j++)
                {
                    if (pInfoOrigin[i].Name == pInfoTarget[j].Name)
                    {
                        if (pInfoTarget[j].CanWrite)
                            pInfoTarget[j].SetValue(target, pInfoOrigin[i].GetValue(origin), null);
                        break;
                    }
                }
            }
        }
        
        /// <summary> 
        /// 实现对象实例化后 的深拷贝, 但是不支持子对象的数据改变
        /// </summary> 
        public T DeepCopy<T>(T obj)
        {
            if (obj == null)
            {
                return obj;
            }
            if (obj is string || obj.GetType().IsValueType)
                return obj;
            if (obj is JToken)
                return (T)(object)(obj as JToken).DeepClone();
            object retval = Activator.CreateInstance(obj.GetType());
            FieldInfo[] fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
            foreach (FieldInfo field in fields)
            {
                try { field.SetValue(retval, DeepCopy(field.GetValue(obj))); }
                catch { }
            }
            return (T)retval;
        }
        /// <summary>
        /// 值复制
        /// </summary>
        /// <param name="originModel"></param>
        /// <param name="targetModel"></param>
        private void copyModel(SuccessModel originModel, SuccessModel targetModel)
        {
            MapperToModel(targetModel, originModel);
        }


        public SuccessModel clone()
        {
            return DeepCopy(this);
        }

        /// <summary>
        /// 判断是否为同一说话者的同一句话
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public bool HaveSame(object obj)
        {
            // Same reference first; otherwise the sentence id and speaker name decide, and
            // differing text is ignored.
            bool couldBeEqual = base.Equals(obj);
            if (couldBeEqual)
            {
                return couldBeEqual;
            }
            if (!(obj is SuccessModel))
            {
                return false;
            }
            SuccessModel model = obj as SuccessModel;
            //唯一标识  不看内容是否相同，因为内容不同也代表整句话的确是被修改过了的
            return model.SentenceId == SentenceId && model.Name == Name;
        }
     
    }
}
