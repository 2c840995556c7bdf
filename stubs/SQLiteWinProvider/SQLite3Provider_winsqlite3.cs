// Stand-in for SQLitePCLRaw.provider.winsqlite3's SQLite3Provider_winsqlite3 (SQLite provider for Windows' system sqlite): Windows' winsqlite3 is not on this machine,
// so every call goes to the bundled e_sqlite3 provider, the same SQLite engine shipped as a package.
namespace SQLitePCL
{
    public sealed class SQLite3Provider_winsqlite3 : ISQLite3Provider
    {
        private readonly ISQLite3Provider _inner = new SQLite3Provider_e_sqlite3();

        /// <summary>
        /// Reports the bundled e_sqlite3 library's name, whereas the real winsqlite3 provider
        /// reports winsqlite3.
        /// </summary>
        public global::System.String GetNativeLibraryName() => _inner.GetNativeLibraryName();

        public global::System.Int32 sqlite3_open(global::SQLitePCL.utf8z filename, out global::System.IntPtr db) => _inner.sqlite3_open(filename, out db);

        public global::System.Int32 sqlite3_open_v2(global::SQLitePCL.utf8z filename, out global::System.IntPtr db, global::System.Int32 flags, global::SQLitePCL.utf8z vfs) => _inner.sqlite3_open_v2(filename, out db, flags, vfs);

        public global::System.Int32 sqlite3_close_v2(global::System.IntPtr db) => _inner.sqlite3_close_v2(db);

        public global::System.Int32 sqlite3_close(global::System.IntPtr db) => _inner.sqlite3_close(db);

        public global::System.Int32 sqlite3_enable_shared_cache(global::System.Int32 enable) => _inner.sqlite3_enable_shared_cache(enable);

        public void sqlite3_interrupt(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_interrupt(db);

        public global::System.Int32 sqlite3__vfs__delete(global::SQLitePCL.utf8z vfs, global::SQLitePCL.utf8z pathname, global::System.Int32 syncDir) => _inner.sqlite3__vfs__delete(vfs, pathname, syncDir);

        public global::System.Int32 sqlite3_threadsafe() => _inner.sqlite3_threadsafe();

        /// <summary>
        /// The version reported is the bundled engine's, not that of Windows' own winsqlite3.
        /// </summary>
        public global::SQLitePCL.utf8z sqlite3_libversion() => _inner.sqlite3_libversion();

        public global::System.Int32 sqlite3_libversion_number() => _inner.sqlite3_libversion_number();

        public global::SQLitePCL.utf8z sqlite3_sourceid() => _inner.sqlite3_sourceid();

        public global::System.Int64 sqlite3_memory_used() => _inner.sqlite3_memory_used();

        public global::System.Int64 sqlite3_memory_highwater(global::System.Int32 resetFlag) => _inner.sqlite3_memory_highwater(resetFlag);

        public global::System.Int64 sqlite3_soft_heap_limit64(global::System.Int64 n) => _inner.sqlite3_soft_heap_limit64(n);

        public global::System.Int64 sqlite3_hard_heap_limit64(global::System.Int64 n) => _inner.sqlite3_hard_heap_limit64(n);

        public global::System.Int32 sqlite3_status(global::System.Int32 op, out global::System.Int32 current, out global::System.Int32 highwater, global::System.Int32 resetFlag) => _inner.sqlite3_status(op, out current, out highwater, resetFlag);

        public global::System.Int32 sqlite3_db_readonly(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbName) => _inner.sqlite3_db_readonly(db, dbName);

        public global::SQLitePCL.utf8z sqlite3_db_filename(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z att) => _inner.sqlite3_db_filename(db, att);

        public global::SQLitePCL.utf8z sqlite3_errmsg(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_errmsg(db);

        public global::System.Int64 sqlite3_last_insert_rowid(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_last_insert_rowid(db);

        public global::System.Int32 sqlite3_changes(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_changes(db);

        public global::System.Int32 sqlite3_total_changes(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_total_changes(db);

        public global::System.Int32 sqlite3_get_autocommit(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_get_autocommit(db);

        public global::System.Int32 sqlite3_busy_timeout(global::SQLitePCL.sqlite3 db, global::System.Int32 ms) => _inner.sqlite3_busy_timeout(db, ms);

        public global::System.Int32 sqlite3_extended_result_codes(global::SQLitePCL.sqlite3 db, global::System.Int32 onoff) => _inner.sqlite3_extended_result_codes(db, onoff);

        public global::System.Int32 sqlite3_errcode(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_errcode(db);

        public global::System.Int32 sqlite3_extended_errcode(global::SQLitePCL.sqlite3 db) => _inner.sqlite3_extended_errcode(db);

        public global::SQLitePCL.utf8z sqlite3_errstr(global::System.Int32 rc) => _inner.sqlite3_errstr(rc);

        public global::System.Int32 sqlite3_prepare_v2(global::SQLitePCL.sqlite3 db, global::System.ReadOnlySpan<global::System.Byte> sql, out global::System.IntPtr stmt, out global::System.ReadOnlySpan<global::System.Byte> remain) => _inner.sqlite3_prepare_v2(db, sql, out stmt, out remain);

        public global::System.Int32 sqlite3_prepare_v3(global::SQLitePCL.sqlite3 db, global::System.ReadOnlySpan<global::System.Byte> sql, global::System.UInt32 flags, out global::System.IntPtr stmt, out global::System.ReadOnlySpan<global::System.Byte> remain) => _inner.sqlite3_prepare_v3(db, sql, flags, out stmt, out remain);

        public global::System.Int32 sqlite3_prepare_v2(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z sql, out global::System.IntPtr stmt, out global::SQLitePCL.utf8z remain) => _inner.sqlite3_prepare_v2(db, sql, out stmt, out remain);

        public global::System.Int32 sqlite3_prepare_v3(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z sql, global::System.UInt32 flags, out global::System.IntPtr stmt, out global::SQLitePCL.utf8z remain) => _inner.sqlite3_prepare_v3(db, sql, flags, out stmt, out remain);

        public global::System.Int32 sqlite3_step(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_step(stmt);

        public global::System.Int32 sqlite3_finalize(global::System.IntPtr stmt) => _inner.sqlite3_finalize(stmt);

        public global::System.Int32 sqlite3_reset(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_reset(stmt);

        public global::System.Int32 sqlite3_clear_bindings(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_clear_bindings(stmt);

        public global::System.Int32 sqlite3_stmt_status(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 op, global::System.Int32 resetFlg) => _inner.sqlite3_stmt_status(stmt, op, resetFlg);

        public global::SQLitePCL.utf8z sqlite3_sql(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_sql(stmt);

        public global::System.IntPtr sqlite3_db_handle(global::System.IntPtr stmt) => _inner.sqlite3_db_handle(stmt);

        public global::System.IntPtr sqlite3_next_stmt(global::SQLitePCL.sqlite3 db, global::System.IntPtr stmt) => _inner.sqlite3_next_stmt(db, stmt);

        public global::System.Int32 sqlite3_bind_zeroblob(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.Int32 size) => _inner.sqlite3_bind_zeroblob(stmt, index, size);

        public global::SQLitePCL.utf8z sqlite3_bind_parameter_name(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_bind_parameter_name(stmt, index);

        public global::System.Int32 sqlite3_bind_blob(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.ReadOnlySpan<global::System.Byte> blob) => _inner.sqlite3_bind_blob(stmt, index, blob);

        public global::System.Int32 sqlite3_bind_double(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.Double val) => _inner.sqlite3_bind_double(stmt, index, val);

        public global::System.Int32 sqlite3_bind_int(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.Int32 val) => _inner.sqlite3_bind_int(stmt, index, val);

        public global::System.Int32 sqlite3_bind_int64(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.Int64 val) => _inner.sqlite3_bind_int64(stmt, index, val);

        public global::System.Int32 sqlite3_bind_null(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_bind_null(stmt, index);

        public global::System.Int32 sqlite3_bind_text(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.ReadOnlySpan<global::System.Byte> text) => _inner.sqlite3_bind_text(stmt, index, text);

        public global::System.Int32 sqlite3_bind_text16(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::System.ReadOnlySpan<global::System.Char> text) => _inner.sqlite3_bind_text16(stmt, index, text);

        public global::System.Int32 sqlite3_bind_text(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index, global::SQLitePCL.utf8z text) => _inner.sqlite3_bind_text(stmt, index, text);

        public global::System.Int32 sqlite3_bind_parameter_count(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_bind_parameter_count(stmt);

        public global::System.Int32 sqlite3_bind_parameter_index(global::SQLitePCL.sqlite3_stmt stmt, global::SQLitePCL.utf8z strName) => _inner.sqlite3_bind_parameter_index(stmt, strName);

        public global::SQLitePCL.utf8z sqlite3_column_database_name(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_database_name(stmt, index);

        public global::SQLitePCL.utf8z sqlite3_column_name(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_name(stmt, index);

        public global::SQLitePCL.utf8z sqlite3_column_origin_name(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_origin_name(stmt, index);

        public global::SQLitePCL.utf8z sqlite3_column_table_name(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_table_name(stmt, index);

        public global::SQLitePCL.utf8z sqlite3_column_text(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_text(stmt, index);

        public global::System.Int32 sqlite3_data_count(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_data_count(stmt);

        public global::System.Int32 sqlite3_column_count(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_column_count(stmt);

        public global::System.Double sqlite3_column_double(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_double(stmt, index);

        public global::System.Int32 sqlite3_column_int(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_int(stmt, index);

        public global::System.Int64 sqlite3_column_int64(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_int64(stmt, index);

        public global::System.ReadOnlySpan<global::System.Byte> sqlite3_column_blob(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_blob(stmt, index);

        public global::System.Int32 sqlite3_column_bytes(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_bytes(stmt, index);

        public global::System.Int32 sqlite3_column_type(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_type(stmt, index);

        public global::SQLitePCL.utf8z sqlite3_column_decltype(global::SQLitePCL.sqlite3_stmt stmt, global::System.Int32 index) => _inner.sqlite3_column_decltype(stmt, index);

        public global::System.Int32 sqlite3_snapshot_get(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z schema, out global::System.IntPtr snap) => _inner.sqlite3_snapshot_get(db, schema, out snap);

        public global::System.Int32 sqlite3_snapshot_cmp(global::SQLitePCL.sqlite3_snapshot p1, global::SQLitePCL.sqlite3_snapshot p2) => _inner.sqlite3_snapshot_cmp(p1, p2);

        public global::System.Int32 sqlite3_snapshot_open(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z schema, global::SQLitePCL.sqlite3_snapshot snap) => _inner.sqlite3_snapshot_open(db, schema, snap);

        public global::System.Int32 sqlite3_snapshot_recover(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z name) => _inner.sqlite3_snapshot_recover(db, name);

        public void sqlite3_snapshot_free(global::System.IntPtr snap) => _inner.sqlite3_snapshot_free(snap);

        public global::SQLitePCL.sqlite3_backup sqlite3_backup_init(global::SQLitePCL.sqlite3 destDb, global::SQLitePCL.utf8z destName, global::SQLitePCL.sqlite3 sourceDb, global::SQLitePCL.utf8z sourceName) => _inner.sqlite3_backup_init(destDb, destName, sourceDb, sourceName);

        public global::System.Int32 sqlite3_backup_step(global::SQLitePCL.sqlite3_backup backup, global::System.Int32 nPage) => _inner.sqlite3_backup_step(backup, nPage);

        public global::System.Int32 sqlite3_backup_remaining(global::SQLitePCL.sqlite3_backup backup) => _inner.sqlite3_backup_remaining(backup);

        public global::System.Int32 sqlite3_backup_pagecount(global::SQLitePCL.sqlite3_backup backup) => _inner.sqlite3_backup_pagecount(backup);

        public global::System.Int32 sqlite3_backup_finish(global::System.IntPtr backup) => _inner.sqlite3_backup_finish(backup);

        public global::System.Int32 sqlite3_blob_open(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z db_utf8, global::SQLitePCL.utf8z table_utf8, global::SQLitePCL.utf8z col_utf8, global::System.Int64 rowid, global::System.Int32 flags, out global::SQLitePCL.sqlite3_blob blob) => _inner.sqlite3_blob_open(db, db_utf8, table_utf8, col_utf8, rowid, flags, out blob);

        public global::System.Int32 sqlite3_blob_bytes(global::SQLitePCL.sqlite3_blob blob) => _inner.sqlite3_blob_bytes(blob);

        public global::System.Int32 sqlite3_blob_reopen(global::SQLitePCL.sqlite3_blob blob, global::System.Int64 rowid) => _inner.sqlite3_blob_reopen(blob, rowid);

        public global::System.Int32 sqlite3_blob_write(global::SQLitePCL.sqlite3_blob blob, global::System.ReadOnlySpan<global::System.Byte> b, global::System.Int32 offset) => _inner.sqlite3_blob_write(blob, b, offset);

        public global::System.Int32 sqlite3_blob_read(global::SQLitePCL.sqlite3_blob blob, global::System.Span<global::System.Byte> b, global::System.Int32 offset) => _inner.sqlite3_blob_read(blob, b, offset);

        public global::System.Int32 sqlite3_blob_close(global::System.IntPtr blob) => _inner.sqlite3_blob_close(blob);

        public global::System.Int32 sqlite3_config_log(global::SQLitePCL.delegate_log func, global::System.Object v) => _inner.sqlite3_config_log(func, v);

        public void sqlite3_log(global::System.Int32 errcode, global::SQLitePCL.utf8z s) => _inner.sqlite3_log(errcode, s);

        public void sqlite3_commit_hook(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_commit func, global::System.Object v) => _inner.sqlite3_commit_hook(db, func, v);

        public void sqlite3_rollback_hook(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_rollback func, global::System.Object v) => _inner.sqlite3_rollback_hook(db, func, v);

        public void sqlite3_trace(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_trace func, global::System.Object v) => _inner.sqlite3_trace(db, func, v);

        public void sqlite3_profile(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_profile func, global::System.Object v) => _inner.sqlite3_profile(db, func, v);

        public void sqlite3_progress_handler(global::SQLitePCL.sqlite3 db, global::System.Int32 instructions, global::SQLitePCL.delegate_progress func, global::System.Object v) => _inner.sqlite3_progress_handler(db, instructions, func, v);

        public void sqlite3_update_hook(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_update func, global::System.Object v) => _inner.sqlite3_update_hook(db, func, v);

        public global::System.Int32 sqlite3_create_collation(global::SQLitePCL.sqlite3 db, global::System.Byte[] name, global::System.Object v, global::SQLitePCL.delegate_collation func) => _inner.sqlite3_create_collation(db, name, v, func);

        public global::System.Int32 sqlite3_create_function(global::SQLitePCL.sqlite3 db, global::System.Byte[] name, global::System.Int32 nArg, global::System.Int32 flags, global::System.Object v, global::SQLitePCL.delegate_function_scalar func) => _inner.sqlite3_create_function(db, name, nArg, flags, v, func);

        public global::System.Int32 sqlite3_create_function(global::SQLitePCL.sqlite3 db, global::System.Byte[] name, global::System.Int32 nArg, global::System.Int32 flags, global::System.Object v, global::SQLitePCL.delegate_function_aggregate_step func_step, global::SQLitePCL.delegate_function_aggregate_final func_final) => _inner.sqlite3_create_function(db, name, nArg, flags, v, func_step, func_final);

        public global::System.Int32 sqlite3_db_status(global::SQLitePCL.sqlite3 db, global::System.Int32 op, out global::System.Int32 current, out global::System.Int32 highest, global::System.Int32 resetFlg) => _inner.sqlite3_db_status(db, op, out current, out highest, resetFlg);

        public void sqlite3_result_blob(global::System.IntPtr context, global::System.ReadOnlySpan<global::System.Byte> val) => _inner.sqlite3_result_blob(context, val);

        public void sqlite3_result_double(global::System.IntPtr context, global::System.Double val) => _inner.sqlite3_result_double(context, val);

        public void sqlite3_result_error(global::System.IntPtr context, global::System.ReadOnlySpan<global::System.Byte> strErr) => _inner.sqlite3_result_error(context, strErr);

        public void sqlite3_result_error(global::System.IntPtr context, global::SQLitePCL.utf8z strErr) => _inner.sqlite3_result_error(context, strErr);

        public void sqlite3_result_int(global::System.IntPtr context, global::System.Int32 val) => _inner.sqlite3_result_int(context, val);

        public void sqlite3_result_int64(global::System.IntPtr context, global::System.Int64 val) => _inner.sqlite3_result_int64(context, val);

        public void sqlite3_result_null(global::System.IntPtr context) => _inner.sqlite3_result_null(context);

        public void sqlite3_result_text(global::System.IntPtr context, global::System.ReadOnlySpan<global::System.Byte> val) => _inner.sqlite3_result_text(context, val);

        public void sqlite3_result_text(global::System.IntPtr context, global::SQLitePCL.utf8z val) => _inner.sqlite3_result_text(context, val);

        public void sqlite3_result_zeroblob(global::System.IntPtr context, global::System.Int32 n) => _inner.sqlite3_result_zeroblob(context, n);

        public void sqlite3_result_error_toobig(global::System.IntPtr context) => _inner.sqlite3_result_error_toobig(context);

        public void sqlite3_result_error_nomem(global::System.IntPtr context) => _inner.sqlite3_result_error_nomem(context);

        public void sqlite3_result_error_code(global::System.IntPtr context, global::System.Int32 code) => _inner.sqlite3_result_error_code(context, code);

        public global::System.ReadOnlySpan<global::System.Byte> sqlite3_value_blob(global::System.IntPtr p) => _inner.sqlite3_value_blob(p);

        public global::System.Int32 sqlite3_value_bytes(global::System.IntPtr p) => _inner.sqlite3_value_bytes(p);

        public global::System.Double sqlite3_value_double(global::System.IntPtr p) => _inner.sqlite3_value_double(p);

        public global::System.Int32 sqlite3_value_int(global::System.IntPtr p) => _inner.sqlite3_value_int(p);

        public global::System.Int64 sqlite3_value_int64(global::System.IntPtr p) => _inner.sqlite3_value_int64(p);

        public global::System.Int32 sqlite3_value_type(global::System.IntPtr p) => _inner.sqlite3_value_type(p);

        public global::SQLitePCL.utf8z sqlite3_value_text(global::System.IntPtr p) => _inner.sqlite3_value_text(p);

        public global::System.Int32 sqlite3_stmt_isexplain(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_stmt_isexplain(stmt);

        public global::System.Int32 sqlite3_stmt_busy(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_stmt_busy(stmt);

        public global::System.Int32 sqlite3_stmt_readonly(global::SQLitePCL.sqlite3_stmt stmt) => _inner.sqlite3_stmt_readonly(stmt);

        public global::System.Int32 sqlite3_exec(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z sql, global::SQLitePCL.delegate_exec callback, global::System.Object user_data, out global::System.IntPtr errMsg) => _inner.sqlite3_exec(db, sql, callback, user_data, out errMsg);

        public global::System.Int32 sqlite3_complete(global::SQLitePCL.utf8z sql) => _inner.sqlite3_complete(sql);

        public global::System.Int32 sqlite3_compileoption_used(global::SQLitePCL.utf8z sql) => _inner.sqlite3_compileoption_used(sql);

        public global::SQLitePCL.utf8z sqlite3_compileoption_get(global::System.Int32 n) => _inner.sqlite3_compileoption_get(n);

        public global::System.Int32 sqlite3_wal_autocheckpoint(global::SQLitePCL.sqlite3 db, global::System.Int32 n) => _inner.sqlite3_wal_autocheckpoint(db, n);

        public global::System.Int32 sqlite3_wal_checkpoint(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbName) => _inner.sqlite3_wal_checkpoint(db, dbName);

        public global::System.Int32 sqlite3_wal_checkpoint_v2(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbName, global::System.Int32 eMode, out global::System.Int32 logSize, out global::System.Int32 framesCheckPointed) => _inner.sqlite3_wal_checkpoint_v2(db, dbName, eMode, out logSize, out framesCheckPointed);

        public global::System.Int32 sqlite3_table_column_metadata(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbName, global::SQLitePCL.utf8z tblName, global::SQLitePCL.utf8z colName, out global::SQLitePCL.utf8z dataType, out global::SQLitePCL.utf8z collSeq, out global::System.Int32 notNull, out global::System.Int32 primaryKey, out global::System.Int32 autoInc) => _inner.sqlite3_table_column_metadata(db, dbName, tblName, colName, out dataType, out collSeq, out notNull, out primaryKey, out autoInc);

        public global::System.Int32 sqlite3_set_authorizer(global::SQLitePCL.sqlite3 db, global::SQLitePCL.delegate_authorizer authorizer, global::System.Object user_data) => _inner.sqlite3_set_authorizer(db, authorizer, user_data);

        public global::System.Int32 sqlite3_stricmp(global::System.IntPtr p, global::System.IntPtr q) => _inner.sqlite3_stricmp(p, q);

        public global::System.Int32 sqlite3_strnicmp(global::System.IntPtr p, global::System.IntPtr q, global::System.Int32 n) => _inner.sqlite3_strnicmp(p, q, n);

        public global::System.IntPtr sqlite3_malloc(global::System.Int32 n) => _inner.sqlite3_malloc(n);

        public global::System.IntPtr sqlite3_malloc64(global::System.Int64 n) => _inner.sqlite3_malloc64(n);

        public void sqlite3_free(global::System.IntPtr p) => _inner.sqlite3_free(p);

        public global::System.Int32 sqlite3_key(global::SQLitePCL.sqlite3 db, global::System.ReadOnlySpan<global::System.Byte> key) => _inner.sqlite3_key(db, key);

        public global::System.Int32 sqlite3_key_v2(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbname, global::System.ReadOnlySpan<global::System.Byte> key) => _inner.sqlite3_key_v2(db, dbname, key);

        public global::System.Int32 sqlite3_rekey(global::SQLitePCL.sqlite3 db, global::System.ReadOnlySpan<global::System.Byte> key) => _inner.sqlite3_rekey(db, key);

        public global::System.Int32 sqlite3_rekey_v2(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z dbname, global::System.ReadOnlySpan<global::System.Byte> key) => _inner.sqlite3_rekey_v2(db, dbname, key);

        public global::System.Int32 sqlite3_load_extension(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z zFile, global::SQLitePCL.utf8z zProc, out global::SQLitePCL.utf8z pzErrMsg) => _inner.sqlite3_load_extension(db, zFile, zProc, out pzErrMsg);

        public global::System.Int32 sqlite3_initialize() => _inner.sqlite3_initialize();

        public global::System.Int32 sqlite3_shutdown() => _inner.sqlite3_shutdown();

        public global::System.Int32 sqlite3_limit(global::SQLitePCL.sqlite3 db, global::System.Int32 id, global::System.Int32 newVal) => _inner.sqlite3_limit(db, id, newVal);

        public global::System.Int32 sqlite3_config(global::System.Int32 op) => _inner.sqlite3_config(op);

        public global::System.Int32 sqlite3_config(global::System.Int32 op, global::System.Int32 val) => _inner.sqlite3_config(op, val);

        public global::System.Int32 sqlite3_db_config(global::SQLitePCL.sqlite3 db, global::System.Int32 op, global::SQLitePCL.utf8z val) => _inner.sqlite3_db_config(db, op, val);

        public global::System.Int32 sqlite3_db_config(global::SQLitePCL.sqlite3 db, global::System.Int32 op, global::System.Int32 val, out global::System.Int32 result) => _inner.sqlite3_db_config(db, op, val, out result);

        public global::System.Int32 sqlite3_db_config(global::SQLitePCL.sqlite3 db, global::System.Int32 op, global::System.IntPtr ptr, global::System.Int32 int0, global::System.Int32 int1) => _inner.sqlite3_db_config(db, op, ptr, int0, int1);

        public global::System.Int32 sqlite3_enable_load_extension(global::SQLitePCL.sqlite3 db, global::System.Int32 enable) => _inner.sqlite3_enable_load_extension(db, enable);

        public global::System.Int32 sqlite3_win32_set_directory(global::System.Int32 typ, global::SQLitePCL.utf8z path) => _inner.sqlite3_win32_set_directory(typ, path);

        public global::System.Int32 sqlite3_keyword_count() => _inner.sqlite3_keyword_count();

        public global::System.Int32 sqlite3_keyword_name(global::System.Int32 i, out global::System.String name) => _inner.sqlite3_keyword_name(i, out name);

        public global::System.IntPtr sqlite3_serialize(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z schema, out global::System.Int64 size, global::System.Int32 flags) => _inner.sqlite3_serialize(db, schema, out size, flags);

        public global::System.Int32 sqlite3_deserialize(global::SQLitePCL.sqlite3 db, global::SQLitePCL.utf8z schema, global::System.IntPtr data, global::System.Int64 szDb, global::System.Int64 szBuf, global::System.Int32 flags) => _inner.sqlite3_deserialize(db, schema, data, szDb, szBuf, flags);
    }
}
