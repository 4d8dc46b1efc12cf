/*
 * Event-argument types for network work: one reports the outcome of updating lyric contents
 * together with the affected MeltemexInfo, one reports running download progress for a file, and
 * one reports whether a download finished successfully. Each has a parameterless constructor that
 * keeps the type defaults and a second that sets every property.
 */
using System;
using System.Net.Cache;
using System.Net.Security;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;

namespace NoteBoardLibrary
{
    /// <summary>
    /// The parameterless constructor leaves IsSuccess false and both Message and Info null.
    /// </summary>
    public class MeltemexContentsUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// 更新成功或者失败
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 操作的 信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// MelteMex 文件信息
        /// </summary>
        public MeltemexInfo Info { get; set; }

        public MeltemexContentsUpdatedEventArgs() : base() { }

        public MeltemexContentsUpdatedEventArgs(bool isSuccess, string message, MeltemexInfo info)
        {
            IsSuccess = isSuccess;
            Message = message;
            Info = info;
        }
    }

    /// <summary>
    /// AlreadyDownloadSize is an int running total, so it cannot go past int.MaxValue.
    /// </summary>
    public class HttpDownloadSizeChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 已下载的大小
        /// </summary>
        public int AlreadyDownloadSize { get; set; }
        /// <summary>
        /// 下载的文件
        /// </summary>
        public string FileFullPath { get; set; }

        public HttpDownloadSizeChangedEventArgs() : base() { }
        public HttpDownloadSizeChangedEventArgs(int size, string fileFullPath)
        {
            AlreadyDownloadSize = size;
            FileFullPath = fileFullPath;
        }
    }

    /// <summary>
    /// Pairs the final success flag and status text with the path of the file that was downloaded.
    /// </summary>
    public class HttpDownloadFinishedEventArgs : EventArgs
    {
        /// <summary>
        /// 下载成功或者失败
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// 下载状态信息
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 下载的文件
        /// </summary>
        public string FileFullPath { get; set; }

        public HttpDownloadFinishedEventArgs() : base() { }

        public HttpDownloadFinishedEventArgs(bool isSuccess, string message, string fileFullPath)
        {
            IsSuccess = isSuccess;
            Message = message;
            FileFullPath = fileFullPath;
        }
    }
}
