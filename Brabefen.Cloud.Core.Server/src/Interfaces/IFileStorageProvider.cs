/*
 * Abstracts a file store addressed by string paths, covering existence checks, listing, folder and
 * file create, delete and rename, saving streams, and joining paths. Each operation except Combine
 * has an Obsolete synchronous form beside a Task-returning form that takes a CancellationToken.
 * The Try-prefixed members return bool, where their plain counterparts return void or a plain
 * Task. Callers should move to the async forms so that long storage calls can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Brabefen.Cloud.Core.Server.Interfaces
{
    public interface IFileStorageProvider
    {
        [Obsolete("FileExists is deprecated, please use FileExistsAsync instead.")]
        bool FileExists(string path);

        /// <summary>
        /// The async existence checks return Task&lt;bool&gt;, and the token lets a caller abandon
        /// a slow lookup.
        /// </summary>
        Task<bool> FileExistsAsync(string path, CancellationToken cancellationToken);

        [Obsolete("GetFile is deprecated, please use GetFileAsync instead.")]
        IStorageFile GetFile(string path);

        Task<IStorageFile> GetFileAsync(string path, CancellationToken cancellationToken);

        [Obsolete("GetFolder is deprecated, please use GetFolderAsync instead.")]
        IStorageFolder GetFolder(string path);

        Task<IStorageFolder> GetFolderAsync(string path, CancellationToken cancellationToken);

        [Obsolete("ListFiles is deprecated, please use ListFilesAsync instead.")]
        IEnumerable<IStorageFile> ListFiles(string path = "");

        /// <summary>
        /// The token comes before path here because path has an empty-string default, and optional
        /// parameters must follow required ones.
        /// </summary>
        Task<IEnumerable<IStorageFile>> ListFilesAsync(CancellationToken cancellationToken, string path = "");

        [Obsolete("FolderExists is deprecated, please use FolderExistsAsync instead.")]
        bool FolderExists(string path);

        Task<bool> FolderExistsAsync(string path, CancellationToken cancellationToken);

        [Obsolete("ListFolders is deprecated, please use ListFoldersAsync instead.")]
        IEnumerable<IStorageFolder> ListFolders(string path = "");

        /// <summary>
        /// This follows the same ordering as ListFilesAsync, so a call without a path passes the
        /// empty-string default.
        /// </summary>
        Task<IEnumerable<IStorageFolder>> ListFoldersAsync(CancellationToken cancellationToken, string path = "");

        [Obsolete("TryCreateFolder is deprecated, please use TryCreateFolderAsync instead.")]
        bool TryCreateFolder(string path);

        /// <summary>
        /// Returns bool where CreateFolderAsync returns a plain Task, so the outcome can be checked
        /// directly.
        /// </summary>
        Task<bool> TryCreateFolderAsync(string path, CancellationToken cancellationToken);

        [Obsolete("CreateFolder is deprecated, please use CreateFolderAsync instead.")]
        void CreateFolder(string path);

        Task CreateFolderAsync(string path, CancellationToken cancellationToken);

        [Obsolete("DeleteFolder is deprecated, please use DeleteFolderAsync instead.")]
        void DeleteFolder(string path);

        Task DeleteFolderAsync(string path, CancellationToken cancellationToken);

        [Obsolete("RenameFolder is deprecated, please use RenameFolderAsync instead.")]
        void RenameFolder(string oldPath, string newPath);

        /// <summary>
        /// Takes both old and new paths as separate strings.
        /// </summary>
        Task RenameFolderAsync(string oldPath, string newPath, CancellationToken cancellationToken);

        [Obsolete("DeleteFile is deprecated, please use DeleteFileAsync instead.")]
        void DeleteFile(string path);

        Task DeleteFileAsync(string path, CancellationToken cancellationToken);

        [Obsolete("RenameFile is deprecated, please use RenameFileAsync instead.")]
        void RenameFile(string oldPath, string newPath);

        /// <summary>
        /// Like RenameFolderAsync, this takes old and new paths rather than a bare new name.
        /// </summary>
        Task RenameFileAsync(string oldPath, string newPath, CancellationToken cancellationToken);

        [Obsolete("CreateFile is deprecated, please use CreateFileAsync instead.")]
        IStorageFile CreateFile(string path);

        /// <summary>
        /// Returns the created file as IStorageFile, the same type GetFileAsync yields.
        /// </summary>
        Task<IStorageFile> CreateFileAsync(string path, CancellationToken cancellationToken);

        [Obsolete("TrySaveStream is deprecated, please use TrySaveStreamAsync instead.")]
        bool TrySaveStream(string path, Stream inputStream);

        /// <summary>
        /// Returns bool where SaveStreamAsync returns a plain Task, so a failed save can be checked
        /// without relying on the task alone.
        /// </summary>
        Task<bool> TrySaveStreamAsync(string path, Stream inputStream, CancellationToken cancellationToken);

        [Obsolete("SaveStream is deprecated, please use SaveStreamAsync instead.")]
        void SaveStream(string path, Stream inputStream);

        Task SaveStreamAsync(string path, Stream inputStream, CancellationToken cancellationToken);

        /// <summary>
        /// This is the only member with no Obsolete twin and no cancellation token, since it takes
        /// two path strings and returns one.
        /// </summary>
        string Combine(string path1, string path2);
    }
}
