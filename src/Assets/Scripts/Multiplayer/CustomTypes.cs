using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Assets.Scripts.GameModels;
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using UnityEngine;
using Player = Assets.Scripts.GameModels.Player;

namespace Assets.Scripts.Multiplayer
{
    /// <summary>
    /// Byte layouts of the classes that travel through the realtime server: the board (Game, in
    /// the room property "game"), aim moves (NetworkMove events) and positions (Vector3). Written
    /// field by field, so both clients read exactly what the other wrote and get their own copies.
    /// </summary>
    public static class CustomTypes
    {
        /// <summary>
        /// Each code must be unique among Photon custom types and the same on both clients, because
        /// the reader picks the deserializer by this byte.
        /// </summary>
        public const byte GameCode = (byte)'G';
        public const byte NetworkMoveCode = (byte)'M';
        public const byte Vector3Code = (byte)'V';

        // Kinds of row object in the board layout; Empty slots travel as plain row objects.
        private const byte NoObject = 0;
        /// <summary>
        /// These values are written as the kind byte, so both clients must use the same numbers.
        /// </summary>
        private const byte PlainObject = 1;
        private const byte BrickObject = 2;

        /// <summary>Safe to call more than once; a type already registered stays as it is.</summary>
        public static void Register()
        {
            PhotonPeer.RegisterType(typeof(Game), GameCode, SerializeGame, DeserializeGame);
            PhotonPeer.RegisterType(typeof(NetworkMove), NetworkMoveCode, SerializeNetworkMove, DeserializeNetworkMove);
            PhotonPeer.RegisterType(typeof(Vector3), Vector3Code, SerializeVector3, DeserializeVector3);
        }

        /// <summary>
        /// Recorded drag packs stored as text: one PackOfMoves JSON object per line (the same form as
        /// the "movesFull" resource). Returns a List&lt;PackOfMoves&gt;; blank or broken lines are skipped.
        /// </summary>
        public static object ObjectFromByteArray(byte[] bytes)
        {
            var packs = new List<PackOfMoves>();
            if (bytes == null)
                return packs;

            // The Trim after splitting on '\n' also drops the '\r' of CRLF line ends.
            foreach (var line in Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                try
                {
                    packs.Add(JsonConvert.DeserializeObject<PackOfMoves>(line));
                }
                catch (JsonException)
                {
                }
            }
            return packs;
        }

        #region Game

        public static byte[] SerializeGame(object customObject)
        {
            var game = (Game)customObject;
            // The write order here must match the read order in DeserializeGame field for field.
            // Swapping two writes shifts every later read.
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream))
            {
                WritePlayer(writer, game.TopPlayer);
                WritePlayer(writer, game.BottomPlayer);
                writer.Write(game.CurrentWave);
                writer.Write((int)game.currentPlayer);
                writer.Write(game.lastTurnStarted);
                // This makes sure everything written is in the stream before ToArray copies it
                // out.
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static object DeserializeGame(byte[] data)
        {
            using (var reader = new BinaryReader(new MemoryStream(data)))
            {
                // Object initializer assignments run in the order written, so these reads consume
                // the bytes in the order SerializeGame wrote them.
                return new Game
                {
                    TopPlayer = ReadPlayer(reader),
                    BottomPlayer = ReadPlayer(reader),
                    CurrentWave = reader.ReadInt32(),
                    currentPlayer = (PlayerType)reader.ReadInt32(),
                    lastTurnStarted = reader.ReadSingle()
                };
            }
        }

        private static void WritePlayer(BinaryWriter writer, Player player)
        {
            // Each nullable part is preceded by a presence flag that ReadPlayer checks in the same
            // place. A null player is a single false byte.
            writer.Write(player != null);
            if (player == null)
                return;

            writer.Write(player.Id);
            writer.Write(player.Score);
            writer.Write(player.BallCount);
            // A length of -1 stands for a null array, and 0 stands for an empty one, so the two
            // come back distinct.
            writer.Write(player.BallPosition == null ? -1 : player.BallPosition.Length);
            if (player.BallPosition != null)
            {
                foreach (var value in player.BallPosition)
                    writer.Write(value);
            }

            var rows = player.Board == null ? null : player.Board.Rows;
            // Board presence and the row count are separate, which keeps a null Board, a Board
            // with null Rows, and an empty Rows list distinct.
            writer.Write(player.Board != null);
            if (player.Board == null)
                return;
            writer.Write(rows == null ? -1 : rows.Count);
            if (rows == null)
                return;
            foreach (var row in rows)
            {
                writer.Write(row != null);
                if (row == null)
                    continue;
                writer.Write(row.Position);
                writer.Write(row.objects == null ? -1 : row.objects.Count);
                if (row.objects == null)
                    continue;
                foreach (var rowObject in row.objects)
                    WriteRowObject(writer, rowObject);
            }
        }

        private static Player ReadPlayer(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
                return null;

            var player = new Player
            {
                Id = reader.ReadInt32(),
                Score = reader.ReadInt32(),
                BallCount = reader.ReadInt32()
            };
            var positionLength = reader.ReadInt32();
            // On -1, BallPosition keeps whatever the new Player starts with.
            if (positionLength >= 0)
            {
                player.BallPosition = new float[positionLength];
                for (var i = 0; i < positionLength; i++)
                    player.BallPosition[i] = reader.ReadSingle();
            }

            if (!reader.ReadBoolean())
                return player;
            player.Board = new PlayerBoard();
            var rowCount = reader.ReadInt32();
            // This return comes before the List is created, so a -1 count never reaches the List
            // capacity.
            if (rowCount < 0)
                return player;
            player.Board.Rows = new List<RowModel>(rowCount);
            for (var i = 0; i < rowCount; i++)
            {
                if (!reader.ReadBoolean())
                {
                    player.Board.Rows.Add(null);
                    continue;
                }
                var row = new RowModel { Position = reader.ReadInt32() };
                var objectCount = reader.ReadInt32();
                // With -1 the list stays null and the loop below runs zero times.
                row.objects = objectCount < 0 ? null : new List<RowObjectModel>(objectCount);
                for (var k = 0; k < objectCount; k++)
                    row.objects.Add(ReadRowObject(reader));
                player.Board.Rows.Add(row);
            }
            return player;
        }

        private static void WriteRowObject(BinaryWriter writer, RowObjectModel rowObject)
        {
            var brick = rowObject as BrickObjectModel;
            // The conditional over byte constants writes a single byte, matching ReadByte. Any
            // RowObjectModel that is not a BrickObjectModel is read back as a plain
            // RowObjectModel.
            writer.Write(rowObject == null ? NoObject : brick != null ? BrickObject : PlainObject);
            if (rowObject == null)
                return;
            writer.Write((int)rowObject.Type);
            writer.Write(rowObject.Position);
            int value = rowObject.Value;
            writer.Write(value);
            // Only bricks carry these two extra fields, so the reader must see kind 2 before
            // reading them.
            if (brick != null)
            {
                writer.Write(brick.MaxValue);
                writer.Write(brick.HalfBrickRotation);
            }
        }

        private static RowObjectModel ReadRowObject(BinaryReader reader)
        {
            var kind = reader.ReadByte();
            if (kind == NoObject)
                return null;

            var type = (ObjectType)reader.ReadInt32();
            var position = reader.ReadInt32();
            var value = reader.ReadInt32();
            if (kind == BrickObject)
            {
                return new BrickObjectModel(type)
                {
                    Position = position,
                    Value = value,
                    MaxValue = reader.ReadInt32(),
                    HalfBrickRotation = reader.ReadByte()
                };
            }
            return new RowObjectModel(type, position) { Value = value };
        }

        #endregion

        #region NetworkMove and Vector3

        public static byte[] SerializeNetworkMove(object customObject)
        {
            var move = (NetworkMove)customObject;
            // The layout is 10 bytes: angle at 0-3, distance at 4-7, inZone at 8 and isdraging at
            // 9. BitConverter uses the machine's byte order, so both ends must share it.
            var data = new byte[10];
            BitConverter.GetBytes(move.angle).CopyTo(data, 0);
            BitConverter.GetBytes(move.distance).CopyTo(data, 4);
            data[8] = (byte)(move.inZone ? 1 : 0);
            data[9] = (byte)(move.isdraging ? 1 : 0);
            return data;
        }

        public static object DeserializeNetworkMove(byte[] data)
        {
            // Input shorter than 10 bytes throws here.
            return new NetworkMove
            {
                angle = BitConverter.ToSingle(data, 0),
                distance = BitConverter.ToSingle(data, 4),
                inZone = data[8] != 0,
                isdraging = data[9] != 0
            };
        }

        public static byte[] SerializeVector3(object customObject)
        {
            var vector = (Vector3)customObject;
            // The layout is 12 bytes: x, y and z as floats at offsets 0, 4 and 8, in the machine's
            // byte order.
            var data = new byte[12];
            BitConverter.GetBytes(vector.x).CopyTo(data, 0);
            BitConverter.GetBytes(vector.y).CopyTo(data, 4);
            BitConverter.GetBytes(vector.z).CopyTo(data, 8);
            return data;
        }

        public static object DeserializeVector3(byte[] data)
        {
            return new Vector3(BitConverter.ToSingle(data, 0), BitConverter.ToSingle(data, 4), BitConverter.ToSingle(data, 8));
        }

        #endregion
    }
}
