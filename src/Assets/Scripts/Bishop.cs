/*
 * Places a bishop for a board shared by three armies, whose tiles are named by a column letter
 * followed by a row number. Each bishop gets a fixed starting tile chosen from its name and army,
 * and then the base class finishes the placement. Move generation walks six rays out from the
 * current tile. Empty and enemy tiles become valid moves, and friendly pieces along a ray are
 * recorded as defended, with their possession scores summed. After the first blocker, a ray may
 * keep scanning just to find a king hidden behind it. The inherited state (piecesToWatch,
 * protectedPieces, the king-danger flags) is added to across all rays in one call.
 */
using UnityEngine;

public class Bishop : Piece {
	
	
	protected override void Start () {
		base.Start();
	}
	
	/// <summary>
	/// Sets type before base.Init runs, so any base setup that reads type already sees this piece
	/// as a bishop.
	/// </summary>
	public override void Init()
	{
		type = E_PieceType.Bishop;
		base.Init();	
	}
	
	/// <summary>
	/// Chooses the start tile from the name (Bishop1 to Bishop3) and the army. The last branch in
	/// each group covers any army other than White or Black, such as Grey. Any other name leaves
	/// tile unchanged before base.AssignInitialTile runs.
	/// </summary>
	protected override void AssignInitialTile()
	{
		
		if(name == "Bishop1")
		{
			
			if(army == E_Army.White)
			{
				tile = gameInfo.GetTile("g2");
			}
			else if(army == E_Army.Black)
			{
				tile = gameInfo.GetTile("r19");
			}
			else
			{
				tile = gameInfo.GetTile("d27");
			}
		}
		else if(name == "Bishop2")
		{
			
			if(army == E_Army.White)
			{
				tile = gameInfo.GetTile("l1");
			}
			else if(army == E_Army.Black)
			{
				tile = gameInfo.GetTile("p27");
			}
			else
			{
				tile = gameInfo.GetTile("a20");
			}
		}
		
		if(name == "Bishop3")
		{
			if(army == E_Army.White)
			{
				tile = gameInfo.GetTile("l3");
			}
			else if(army == E_Army.Black)
			{
				tile = gameInfo.GetTile("o26");
			}
			else
			{
				tile = gameInfo.GetTile("b19");
			}
		}
		
		base.AssignInitialTile();
	}		
	
	protected override void Update()
	{
		base.Update();
	}
	
	public override void ComputeValidMoves()
	{
			// The column letter sits at index 4 of the tile name and the row number runs from
			// index 5 on. The letter's character code serves as a numeric column that the rays
			// step by one or two.
			char c = tile.name[4];	
			int dec = c;

			string ns = tile.name.Substring(5);
			int n = int.Parse(ns);
			
		// Each ray resets this flag. While it is false, tiles are collected as moves. Once it is
		// set after the first blocker, empty tiles are passed over and only the next occupied tile
		// is examined.
		justCheckingForPotentialThreatToKings = false;
		Tile tt;
		// First ray: one column right and three rows up per step. For example, from g2 it visits
		// h5, i8, j11, and so on, until GetTile finds nothing or the row reaches 29.
		for(int i=dec+1, j=n+3; i < 115 && j < 29; i++, j += 3)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + j);
			
			// A missing tile ends the ray, and this is the only stop in the directions that the
			// loop guard leaves unbounded.
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					// An enemy tile is a capture move. An enemy named King also flags its army as
					// threatened and ends the ray at once, with no scan behind it.
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						// A friendly piece is defended rather than captured. It joins
						// piecesToWatch and becomes a potential attack tile, and unless it is a
						// king its possession score is added to protectedPieces.
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);
						
						
						// Every king within radius 2 of the defended tile gets its army flagged,
						// this bishop's own army included.
						if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					// After a friendly or non-king enemy blocker, the ray goes on in scan mode
					// only while IsAlreadyPotentiallyDangerousForKings reports false. Otherwise it
					// stops here.
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					// In scan mode the first occupied tile ends the ray. A king there, of any
					// army, is flagged because only the earlier blocker stands between it and this
					// bishop.
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
		
		justCheckingForPotentialThreatToKings = false;
		// Second ray: one column left and three rows up. The column guard never fails as i falls,
		// so a missing tile ends it.
		for(int i=dec-1, j=n+3; i < 115 && j < 29; i--, j += 3)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + j);
			
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);
						
						
							if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
		
		justCheckingForPotentialThreatToKings = false;
		// Third ray: one column right and three rows down. The row has no lower guard, so leaving
		// the bottom of the board is caught only by the missing-tile check.
		for(int i=dec+1, j=n-3; i < 115 && j < 29; i++, j -= 3)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + j);
			
			
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);

						
							if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
		
		justCheckingForPotentialThreatToKings = false;
		// Fourth ray: one column left and three rows down. Both falling values are stopped only by
		// the missing-tile check.
		for(int i=dec-1, j=n-3; i < 115 && j < 29; i--, j -= 3)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + j);
			
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);

						
							if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
		
		justCheckingForPotentialThreatToKings = false;
		// Fifth ray: two columns right along the same row, reusing the row text ns. For example,
		// from g2 it visits i2, k2, m2.
		for(int i=dec+2; i < 115; i += 2)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + ns);
			
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{	
				if(!justCheckingForPotentialThreatToKings)
				{
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);

						
							if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
		
		justCheckingForPotentialThreatToKings = false;
		// Sixth ray: two columns left along the same row. For example, from g2 it visits e2, c2,
		// a2, then stops at the first name with no tile.
		for(int i=dec-2; i < 115; i -= 2)
		{
			tt = gameInfo.GetTile(new string((char)i,1) + ns);
			
			if(!tt)
			{
				break;
			}
			else if(tt.piece == null && !justCheckingForPotentialThreatToKings)
			{					
				AddValidMove(tt);
			}
			else if(tt.piece != null)
			{	
				if(!justCheckingForPotentialThreatToKings)
				{
					if(tt.piece.army != army)
					{
						AddValidMove(tt);
						
						if(tt.piece.name == "King")
						{
							FlagAsPotentiallyDangerousForKing(tt.piece.army);
							break;
						}
					}
					else 
					{
						piecesToWatch.Add(tt.piece);
						AddPotentialAttackMove(tt);

						
							if(tt.IsPieceWithinRadius(gameInfo.whiteKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						if(tt.IsPieceWithinRadius(gameInfo.blackKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						if(tt.IsPieceWithinRadius(gameInfo.greyKing, 2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						if(tt.piece.type != E_PieceType.King)
						{
							protectedPieces += tt.piece.GetPosessionScore();
						}
					}
					
					if(!IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{
					if(tt.piece.name == "King")
					{
						FlagAsPotentiallyDangerousForKing(tt.piece.army);
					}
					
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// A bishop's worth when another piece that defends it adds its score to protectedPieces, as
	/// the rays above do.
	/// </summary>
	public override int GetPosessionScore()
	{
		return 3;	
	}
}
