/*
 * Routes notifications between windows through one static EventHandlerList keyed by three private
 * marker objects, one per message kind. A window registers by passing itself as an IMessager; each
 * MessagerType it lists is cast to the matching callback interface, and its handler is added under
 * that key. A sender then calls MaterialSelectChange, SearchConditionChange or
 * MaterialExpandChanged, which looks up the combined delegate for that key and invokes the
 * registered handlers synchronously with a new event-args object. Windows must unregister with the
 * same IMessager on close, since the static list otherwise keeps their handlers, and with them the
 * windows, alive.
 */
using System.Windows;
using System.Windows.Controls;
using PbCore;
using System.Collections.ObjectModel;
using System.ComponentModel;


namespace PbAreas
{
    /// <summary>
    /// 思想：
    ///     A类窗口主按钮点击后，会触发A类窗口的相关事件，该类会给出相应的控件状态变化(如高亮/释放)。这个时候，
    ///     A窗口会发布该消息，将相应的控件状态传给其要通知的B类窗口，B类窗口会根据这个消息反应相应的回调。
    /// 
    /// 当不同的窗口间需要进行状态通知时，由MessagerManager进行转发。
    /// A注册Messager(标识该窗口可以处理转发过来的消息)
    /// B注册Messager(标识该窗口可以转发消息)
    /// A注册该消息对应的响应事件。
    /// B在消息发生时，调用MessagerManager对应的消息转发方法。
    /// 
    /// 注册Messager的时机
    /// 在A或B窗口构造函数的最后，调用MessagerManager.RegisteMessager(this)进行注册
    /// 
    /// 注销Messager的时机
    /// 在关闭A或B窗口后，调用MessagerManager.UnRegisteMessager(this)进行注销.
    /// </summary>
    public static class MessagerManager
    {
        #region 可以注册，响应的消息

        /// <summary>
        /// Plain object instances serve only as unique lookup keys in m_eventList; EventHandlerList
        /// compares keys by reference, so each new object() gives a separate message channel.
        /// </summary>
        private static readonly object MATERIAL_SELECT_CHANGED = new object();
        private static readonly object SEARCH_CONDITION_CHANGED = new object();
        private static readonly object MATERIAL_EXPAND_CHANGED = new object();

        #endregion

        #region 注册/注销消息

        /// <summary>
        /// Static, so it lives for the whole process and holds one combined delegate per key.
        /// </summary>
        private static EventHandlerList m_eventList = new EventHandlerList();


        /// <summary>
        /// 注册消息
        /// </summary>
        /// <param name="messager"></param>
        public static void RegisteMessager(IMessager messager)
        {
            // The Messagers collection decides which channels this object joins; a type missing
            // from it is never subscribed, even if the object implements the matching interface.
            Collection<MessagerType> types = messager.Messagers;
            for (int i = 0; i < types.Count; i++)
            {
                MessagerType type = types[i];
                // Each case casts the messager to the interface for that message; if the object
                // lists a type but does not implement its interface, the cast throws
                // InvalidCastException and later types in the list are not processed.
                switch (type)
                {
                    case MessagerType.SearchConditionChanged:
                        AddSearchConditionChangeMessager((ISearchConditionChangeMessager)messager);
                        break;

                    case MessagerType.MaterialSelectChanged:
                        AddMaterialSelectChangeMessager((IMaterialSelectChangeMessager)messager);
                        break;

                    case MessagerType.MaterialExpandChanged:
                        AddMaterialExpandChangedMessager((IMaterialExpandChangedMessager)messager);
                        break;
                }
            }
        }


        /// <summary>
        /// 撤销消息
        /// </summary>
        /// <param name="messager"></param>
        public static void UnRegisteMessager(IMessager messager)
        {
            // Unregistering must see the same Messagers contents as registration, since only the
            // listed types are removed; a type dropped from the collection in between stays
            // subscribed.
            Collection<MessagerType> types = messager.Messagers;
            for (int i = 0; i < types.Count; i++)
            {
                MessagerType type = types[i];
                switch (type)
                {
                    case MessagerType.SearchConditionChanged:
                        RemoveSearchConditionChangeMessager((ISearchConditionChangeMessager)messager);
                        break;

                    case MessagerType.MaterialSelectChanged:
                        RemoveMaterialSelectChangeMessager((IMaterialSelectChangeMessager)messager);
                        break;

                    case MessagerType.MaterialExpandChanged:
                        RemoveMaterialExpandChangedMessager((IMaterialExpandChangedMessager)messager);
                        break;
                }
            }
        }

        #region 每种消息的注册/注销实现

        private static void AddMaterialSelectChangeMessager(IMaterialSelectChangeMessager messager)
        {
            // AddHandler combines the new delegate with any existing one for the key, so
            // registering the same object twice makes it receive each message twice.
            m_eventList.AddHandler(MATERIAL_SELECT_CHANGED, new ReceivedMessageEventHandler(messager.OnMaterialChanged));
        }

        private static void RemoveMaterialSelectChangeMessager(IMaterialSelectChangeMessager messager)
        {
            // A fresh delegate can remove the earlier one because delegate equality compares
            // target and method; RemoveHandler drops the last matching occurrence and does nothing
            // if none is found.
            m_eventList.RemoveHandler(MATERIAL_SELECT_CHANGED, new ReceivedMessageEventHandler(messager.OnMaterialChanged));
        }


        private static void AddSearchConditionChangeMessager(ISearchConditionChangeMessager messager)
        {
            m_eventList.AddHandler(SEARCH_CONDITION_CHANGED, new ReceivedMessageEventHandler(messager.OnSearchConditionChange));
        }

        private static void RemoveSearchConditionChangeMessager(ISearchConditionChangeMessager messager)
        {
            m_eventList.RemoveHandler(SEARCH_CONDITION_CHANGED, new ReceivedMessageEventHandler(messager.OnSearchConditionChange));
        }

        private static void AddMaterialExpandChangedMessager(IMaterialExpandChangedMessager messager)
        {
            m_eventList.AddHandler(MATERIAL_EXPAND_CHANGED, new ReceivedMessageEventHandler(messager.OnMaterialExpandChanged));
        }

        private static void RemoveMaterialExpandChangedMessager(IMaterialExpandChangedMessager messager)
        {
            m_eventList.RemoveHandler(MATERIAL_EXPAND_CHANGED, new ReceivedMessageEventHandler(messager.OnMaterialExpandChanged));
        }

        #endregion

        #endregion

        #region 发送消息

        /// <summary>
        /// 广播素材被选中的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="materialSelectedType"></param>
        public static void MaterialSelectChange(object sender, MaterialSelectedType materialSelectedType)
        {
            // The indexer returns null when no handler was ever added or all were removed, hence
            // the null check before invoking.
            ReceivedMessageEventHandler handler = (ReceivedMessageEventHandler)m_eventList[MATERIAL_SELECT_CHANGED];
            if (handler != null)
            {
                // Invocation is synchronous and runs handlers in registration order; if one
                // throws, the remaining handlers are skipped and the exception reaches the caller.
                handler(sender, new MaterialSelectChangeEventArgs(materialSelectedType));
            }
        }


        /// <summary>
        /// 广播搜索条件发生了变化的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="searchConditionType"></param>
        /// <param name="conditionControlStatus"></param>
        public static void SearchConditionChange(object sender, SearchConditionType searchConditionType, ConditionControlStatus conditionControlStatus)
        {
            ReceivedMessageEventHandler handler = (ReceivedMessageEventHandler)m_eventList[SEARCH_CONDITION_CHANGED];
            if (handler != null)
            {
                handler(sender, new SearchConditionChangeEventArgs(searchConditionType, conditionControlStatus));
            }
        }


        /// <summary>
        /// 广播预览素材的方式发生了变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="materialExpandChangedType"></param>
        public static void MaterialExpandChanged(object sender, MaterialExpandChangedType materialExpandChangedType)
        {
            ReceivedMessageEventHandler handler = (ReceivedMessageEventHandler)m_eventList[MATERIAL_EXPAND_CHANGED];
            if (handler != null)
            {
                handler(sender, new MaterialExpandChangedEventArgs(materialExpandChangedType));
            }
        }
        #endregion
    }
}
